namespace LansaNo.App.Gacha
{
    using System.Collections.Generic;
    using LansaNo.App.Manager;
    using LansaNo.App.Network;
    using static LansaNo.App.Network.Api;

    /// <summary>
    /// Records what the gacha gave: the codes the player has got, and the prizes still to claim.
    /// </summary>
    public static class GachaUtility
    {
        /// <summary>Adds the capsule's code to the codes got, once, and saves.</summary>
        public static void RegisteredGotPresent(CapsuleItem capsule)
        {
            var got = SaveManager.Instance.Gacha.GotPresents;
            if (!capsule.IsMedal && !got.Contains(capsule.code))
            {
                got.Add(capsule.code);
            }
            SaveManager.Instance.Save();
        }

        public static void RegisteredGotPresent(List<CapsuleItem> capsules)
        {
            capsules.ForEach(RegisteredGotPresent);
        }

        /// <summary>Keeps the prize as not yet claimed, from now on the server's clock, and saves.</summary>
        public static void AddNotAcceptedData(CapsuleItem capsule)
        {
            SaveManager.Instance.Gacha.NotAccepted.Add(new SaveManager.NotAcceptedData
            {
                Code = capsule.code,
                Name = capsule.name,
                Id = capsule.id,
                Ticks = new TimerUnit(TimeManager.Instance.NowTime).Save(),
            });
            SaveManager.Instance.Save();
        }
    }
}
