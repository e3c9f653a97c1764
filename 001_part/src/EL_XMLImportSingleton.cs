/*
 * Singleton base that loads itself from its XML asset's text through the shared importer.
 */
using UnityEngine;

public abstract class EL_XMLImportSingleton<T> : EL_Singleton<T>, EL_IXMLImport
	where T : EL_XMLImportSingleton<T>
{
  public TextAsset	XML;

	public
	void
	Import()
	{
		EL_XMLImportUtility.Import( this, XML.text);
	}
	
	public
	void
	Export()
	{
	}
}
