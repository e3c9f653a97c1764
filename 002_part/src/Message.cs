/// <summary>
/// A numbered message with its text.
/// </summary>
public class Message
{
	public int				No;				//番号
	public string			Title;			//メッセージ
}
