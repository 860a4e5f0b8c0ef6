/*
 * Picks the stage's background music by stage number and starts it when the scene starts.
 */
namespace LansaNo.App.Action
{
    using UnityEngine;
    using LansaNo.App.Manager;

    public class PlayStageBgm : MonoBehaviour
    {
        /// <summary>
        /// Indexed by stage number; all twenty entries are currently Game1.
        /// </summary>
        readonly SoundManager.Bgm[] BgmNo = 
        {
            SoundManager.Bgm.Game1,
            SoundManager.Bgm.Game1,
            SoundManager.Bgm.Game1,
            SoundManager.Bgm.Game1,
            SoundManager.Bgm.Game1,
            SoundManager.Bgm.Game1,
            SoundManager.Bgm.Game1,
            SoundManager.Bgm.Game1,
            SoundManager.Bgm.Game1,
            SoundManager.Bgm.Game1,
            SoundManager.Bgm.Game1,
            SoundManager.Bgm.Game1,
            SoundManager.Bgm.Game1,
            SoundManager.Bgm.Game1,
            SoundManager.Bgm.Game1,
            SoundManager.Bgm.Game1,
            SoundManager.Bgm.Game1,
            SoundManager.Bgm.Game1,
            SoundManager.Bgm.Game1,
            SoundManager.Bgm.Game1,
        };
        
        void Start()
        {
            // Expects an object tagged Stage that has a Stage component.
            int stageno = GameObject.FindWithTag("Stage").GetComponent<Scene.Stage>().StageNo;
            // Clamping keeps the index in range: stage 25 maps to 19 and -1 maps to 0. Nothing
            // plays without a SoundManager.
            SoundManager.Instance?.PlayBgm(BgmNo[Mathf.Clamp(stageno, 0, BgmNo.Length - 1)], 1f);
        }
    }
}
