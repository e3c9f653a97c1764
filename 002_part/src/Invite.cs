///ステルスモードを招待するクラス
public class Invite
{
	public string			UserCode;		//プレゼント対象者のユーザーコード
	public string			FriendName;		//プレゼント対象者の名前
	public InviteItem		ItemType;		//アイテム種別
	public int				ItemID;			//アイテムID
	public int				Quantity;		//アイテムの数量
	/// <summary>
	/// Stored as bool, so the 0/1 in its note correspond to false/true.
	/// </summary>
	public bool				ItemReceived;	//受領フラグ 0:未取得 1:受領済み
	public string			Created;		//レポート日時
}
