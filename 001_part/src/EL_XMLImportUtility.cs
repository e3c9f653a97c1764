/*
 * Static import and export entry points that take a target object with either XML text or a parsed
 * XmlDocument.
 */
using UnityEngine;
using System.Xml;

public static class EL_XMLImportUtility
{
  public static void Import( object iObject, string iXML){}

  public static void Import( object iObject, XmlDocument iDocument){}

  public static void Export( object iObject){}
}
