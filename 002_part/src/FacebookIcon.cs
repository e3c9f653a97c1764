/// <summary>
/// デイリーダイアログのフェイスブック画像を制御するクラス。
/// </summary>
public class FacebookIcon : UnityEngine.MonoBehaviour
{
    /// <summary>
    /// The ID fills {0}, asking the Facebook Graph API for an 84 by 84 pixel profile picture.
    /// </summary>
    const string FORMAT_FACEBOOK_ICON = "https://graph.facebook.com/{0}/picture?width=84&height=84";

    #region public function

    /// <summary>
    /// 画像をダウンロードします。
    /// </summary>
    /// <param name="iFacebookID">ダウンロードする画像のフェイスブックID。</param>
    public void Download(string iFacebookID)
    {
        // Started by name, so the string must match the coroutine method; each call starts a
        // separate download.
        this.StartCoroutine("Coroutine_Download", iFacebookID);
    }

    #endregion

    #region Coroutine

    System.Collections.IEnumerator Coroutine_Download(string iFacebookID)
    {
        string aURL = string.Format(FORMAT_FACEBOOK_ICON, iFacebookID);
        UnityEngine.WWW www = new UnityEngine.WWW(aURL);

        // ダウンロード完了待ち
        yield return www;

        // エラーがあったら無視
        if (ReferenceEquals(www.error, null))
        {
            // 取得した画像を割り当て
            this.renderer.material.mainTexture = www.texture;
        }

        // On error the texture stays as it was; the WWW is disposed either way once the request
        // ends.
        www.Dispose();
        www = null;
    }

    #endregion
}
