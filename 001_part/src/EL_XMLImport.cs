/*
 * Passes its XML asset's text to the shared importer, with itself as the target.
 */
using UnityEngine;

public class EL_XMLImport : MonoBehaviour, EL_IXMLImport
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
