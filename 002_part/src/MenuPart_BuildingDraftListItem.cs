/*
 * Loads a building image prefab chosen by its numeric ID and places it under the image locator
 * with a reset local transform. It then fills the name and count labels from formatted game
 * strings.
 */
using UnityEngine;

public class MenuPart_BuildingDraftListItem : MonoBehaviour
{
    private const string BuildingImageResourcePath
        = "GUI/BuildingImages/BuildingImage_{0:000}";

    public Transform ImageLocator;

    public SpriteText Name;

    public SpriteText Count;

    public void Setup(int iImageID, int iGetCount)
    {
        // The format pads the ID to three digits, so image ID 7 gives a path ending in
        // BuildingImage_007.
        string path
            = string.Format(BuildingImageResourcePath, iImageID);
        Transform image = Resources.Load(path, typeof(Transform))
            as Transform;
        Transform instance = Instantiate(image) as Transform;
        instance.parent = ImageLocator;
        instance.localPosition = Vector3.zero;
        instance.localRotation = Quaternion.identity;
        instance.localScale = Vector3.one;
        Name.Text
            = string.Format(GameStrings.GetString("BuildingDraftFormat"),
                            Buildings.GetBuilding(iImageID).Name);
        Count.Text
            = string.Format(GameStrings.GetString("GetDraftCountFormat"),
                            iGetCount);
    }
}
