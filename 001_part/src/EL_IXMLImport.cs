/*
 * Something that fills itself from its XML asset, and writes itself back.
 */
public interface EL_IXMLImport
{
	void Import();
	void Export();
}
