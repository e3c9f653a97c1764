/// <summary>
/// エリアに応じて毎日の環境を操作する
/// </summary>
public class EnvironmentController : UnityEngine.MonoBehaviour
{
    /// <summary>
    /// 月
    /// </summary>
    public UnityEngine.Transform Moon;

    /// <summary>
    /// 雲一覧
    /// </summary>
    public UnityEngine.Transform[] Cloud;

    /// <summary>
    /// 灯りのついた家の一覧
    /// </summary>
    public UnityEngine.Transform[] AreaMapping;

    /// <summary>
    /// 街灯の一覧
    /// </summary>
    public UnityEngine.Transform[] AreaMappingLight;

    /// <summary>
    /// 落下防止の柵の一覧
    /// </summary>
    public UnityEngine.Transform[] AreaFense;

    /// <summary>
    /// 空の光
    /// </summary>
    public UnityEngine.Transform[] UpperLight;

    #region public function
    /// <summary>
    /// For each of Areas.AREA_COUNT areas, shows the lit houses and street lights of unlocked areas
    /// and the fence of locked ones; the four sky lights then follow the unlocked count. The three
    /// area arrays need at least AREA_COUNT entries and UpperLight at least four.
    /// </summary>
    public void UpdateEnvironment()
    {
        // 現在の解放エリア数を取得
        bool[] areas = Areas.GetAreaUnLockStatus();

        // 解放エリア数のカウント
        int unlockedCount = 0;

        // 各エリアに対して
        for (int areaIndex = 0; areaIndex < Areas.AREA_COUNT; areaIndex++)
        {
            // エリアが解放されているかを取得
            bool isUnlocked = areas[areaIndex];

            // 灯りのついた家の表示状態を決定
            this.AreaMapping[areaIndex].gameObject.SetActiveRecursively(isUnlocked);

            // 街灯の表示状態を決定
            this.AreaMappingLight[areaIndex].gameObject.SetActiveRecursively(isUnlocked);

            // 柵の表示状態を決定（解放状態と逆）
            this.AreaFense[areaIndex].gameObject.SetActiveRecursively(!isUnlocked);

            // 解除カウント
            if (isUnlocked)
                unlockedCount++;
        }

        // 空の光の表示状態を決定
        for (int lightIndex = 3; lightIndex <= 6; lightIndex++)
        {
            bool showLight = false;

            // Light index i, from 3 to 6, shows when at least i areas are unlocked, e.g. 4
            // unlocked areas show UpperLight[0] and [1] for indices 3 and 4.
            if (lightIndex <= unlockedCount)
                showLight = true;

            this.UpperLight[lightIndex - 3].gameObject.SetActiveRecursively(showLight);
        }
    }
    #endregion
}
