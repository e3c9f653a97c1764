/// <summary>
/// A received-item activity entry with an ID, sender, item and receipt state.
/// </summary>
public class Activity
{
	public string			ID;
	public string			UserCode;		//プレゼント対象者のユーザーコード
	public string			FriendName;		//プレゼント対象者の名前
	public InviteItem		ItemType;		//アイテム種別
	public int				ItemID;			//アイテムID
	public int				Quantity;		//アイテムの数量
	public bool				IsReceived;		//受領フラグ false:未取得 true:受領済み
	public string			Created;		//アクティビティの日時
}
