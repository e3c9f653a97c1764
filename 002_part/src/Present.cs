//プレゼントを新しく取得したものを表すクラス
public class Present
{
	public string			ID;
	public string			UserCode;		//プレゼント送信者のユーザーコード
	public string			FriendName;		//プレゼント送信者の名前
	public InviteItem		ItemType;		//アイテム種別
	public int				ItemID;			//アイテムID
	public int				Quantity;		//アイテムの数量
	public bool				IsReceived;		//受領フラグ false:未取得 true:受領済み
	public string			Created;		//プレゼント送信日時
}
