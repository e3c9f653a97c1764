/*
 * Static import and export entry points that take a target object with either XML text or a parsed
 * XmlDocument. Import fills the target's serialized fields (public, or marked SerializeField) from
 * the root element's children: the element of a field is named after it; an array or list holds
 * one child element per item; a [Serializable] class holds its own fields the same way; other
 * values are the element's text.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Xml;

public static class EL_XMLImportUtility
{
  public static void Import( object iObject, string iXML)
  {
    XmlDocument document = new XmlDocument();
    document.LoadXml( iXML);
    Import( iObject, document);
  }

  public static void Import( object iObject, XmlDocument iDocument)
  {
    ImportFields( iObject, iDocument.DocumentElement);
  }

  public static void Export( object iObject){}

  private static void ImportFields( object iObject, XmlElement iElement)
  {
    for( Type type = iObject.GetType(); type != null && type != typeof( MonoBehaviour); type = type.BaseType)
    {
      foreach( FieldInfo field in type.GetFields( BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
      {
        if( !field.IsPublic && field.GetCustomAttribute<SerializeField>() == null)
        {
          continue;
        }
        XmlElement element = iElement[ field.Name];
        if( element != null)
        {
          field.SetValue( iObject, ImportValue( field.FieldType, element));
        }
      }
    }
  }

  private static object ImportValue( Type iType, XmlElement iElement)
  {
    if( iType.IsArray || (iType.IsGenericType && iType.GetGenericTypeDefinition() == typeof( List<>)))
    {
      Type itemType = iType.IsArray ? iType.GetElementType() : iType.GetGenericArguments()[ 0];
      IList items = (IList)Activator.CreateInstance( typeof( List<>).MakeGenericType( itemType));
      foreach( XmlNode node in iElement.ChildNodes)
      {
        if( node is XmlElement item)
        {
          items.Add( ImportValue( itemType, item));
        }
      }
      if( !iType.IsArray)
      {
        return items;
      }
      Array array = Array.CreateInstance( itemType, items.Count);
      items.CopyTo( array, 0);
      return array;
    }
    if( iType == typeof( string))
    {
      return iElement.InnerText;
    }
    if( iType.IsEnum)
    {
      return Enum.Parse( iType, iElement.InnerText.Trim(), true);
    }
    if( iType.IsPrimitive)
    {
      return Convert.ChangeType( iElement.InnerText.Trim(), iType, CultureInfo.InvariantCulture);
    }
    object value = Activator.CreateInstance( iType);
    ImportFields( value, iElement);
    return value;
  }
}
