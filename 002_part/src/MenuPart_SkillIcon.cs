/*
 * Lets a skill icon be dragged onto one of two equip slots or dropped back to its default spot.
 * While the icon is dragged, each update records the button's distance to both slots. When the
 * drag's cancel completes, the icon is reparented to a slot within HookRadius, or to the default
 * locator, and the status menu is told the new placement. SetEquipment looks up the status menu
 * and caches it, and the drop handler calls it before it uses that menu.
 */
using UnityEngine;

public class MenuPart_SkillIcon : MonoBehaviour
{
    public float HookRadius = 50f;
    public Transform DefaultParentLocator;
    public Transform EquipAParentLocator;
    public Transform EquipBParentLocator;

    public IconParent Parent;

    private Menu_Status mMenuStatus;
    private UIButton mButton;
    private int mSkillID;
    private float mDistanceSkillPointA;
    private float mDistanceSkillPointB;

    void Awake()
    {
        mButton = GetComponent<UIButton>();

        // The skill ID is taken from the GameObject name with the SkillIcon_ prefix removed, so
        // SkillIcon_12 gets ID 12; int.Parse throws if what remains is not an integer.
        mSkillID = int.Parse(name.Replace("SkillIcon_", string.Empty));
    }

    void OnEZDragDrop(EZDragDropParams parms)
    {
        switch (parms.evt)
        {
            case EZDragDropEvent.Update:
                mDistanceSkillPointA =
                        Vector3.Distance(mButton.transform.position,
                                EquipAParentLocator.position);
                mDistanceSkillPointB =
                        Vector3.Distance(mButton.transform.position,
                                EquipBParentLocator.position);
                break;

            // Slot A wins when both slots are in range because it is tested first. For example,
            // distances 30 and 20 with radius 50 equip A. The distances are the ones stored by the
            // last Update event.
            case EZDragDropEvent.CancelDone:
                if (mDistanceSkillPointA < HookRadius)
                {
                    SetEquipment(IconParent.EQUIP_A);
                    mMenuStatus.UpdateSkillEquipment(
                            Skills.GetPlayerSkillNameBySkillID(mSkillID),
                            IconParent.EQUIP_A);
                }
                else
                if (mDistanceSkillPointB < HookRadius)
                {
                    SetEquipment(IconParent.EQUIP_B);
                    mMenuStatus.UpdateSkillEquipment(
                            Skills.GetPlayerSkillNameBySkillID(mSkillID),
                            IconParent.EQUIP_B);
                }
                else
                {
                    SetEquipment(IconParent.DEFAULT);
                    mMenuStatus.UpdateSkillEquipment(
                            Skills.GetPlayerSkillNameBySkillID(mSkillID),
                            IconParent.DEFAULT);
                }
                break;
        }
    }

    public void SetEquipment(IconParent iParent)
    {
        // The status menu is looked up on first use and then cached; if it is not found, the icon
        // keeps its current parent.
        if (mMenuStatus == null)
        {
            mMenuStatus = GUIManager.GetMenu<Menu_Status>("Menu_Status");
        }

        if (mMenuStatus == null)
        {
            Debug.LogError("Menu_Status notfound!");
            return;
        }

        switch (iParent)
        {
            case IconParent.DEFAULT:
                mButton.transform.parent = DefaultParentLocator;
                break;

            case IconParent.EQUIP_A:
                mButton.transform.parent = EquipAParentLocator;
                break;

            case IconParent.EQUIP_B:
                mButton.transform.parent = EquipBParentLocator;
                break;
        }
    }

    public void SetEquipmentImmediate(IconParent iParent)
    {
        SetEquipment(iParent);
        // Setting a parent keeps the world position, so zeroing the local position afterwards
        // snaps the icon onto its locator.
        mButton.transform.localPosition = Vector3.zero;
    }
}
