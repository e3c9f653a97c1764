/// <summary>
/// One friend entry with their code, name, city data string and relationship state.
/// </summary>
public class Friend
{
	public string			UserCode;		//フレンドコード
	public string			FriendName;		//名前
	public string			FriendData;		//フレンドの街
	public string			FacebookID;		//FacebookユーザID
	public FriendState		State;			//フレンドとの関係
}
