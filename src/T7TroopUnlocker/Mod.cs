/*
 * Registers Harmony patches when the submodule loads, then replaces the game's troop tier
 * calculation. Heroes always get tier 0, and every other character gets a tier derived from its
 * level and capped at 7.
 */
using TaleWorlds.MountAndBlade;
using TaleWorlds.Core;
using TaleWorlds.CampaignSystem;
using TaleWorlds.CampaignSystem.Encounters;
using TaleWorlds.CampaignSystem.Conversation;
using TaleWorlds.CampaignSystem.MapEvents;
using TaleWorlds.CampaignSystem.Party;
using TaleWorlds.CampaignSystem.Roster;
using TaleWorlds.CampaignSystem.CampaignBehaviors;
using TaleWorlds.CampaignSystem.GameComponents;
using TaleWorlds.Localization;
using TaleWorlds.Library;
using HarmonyLib;

namespace T7TroopUnlocker
{
    public class T7TroopUnlockerHarmonyModule : MBSubModuleBase
    {
        protected override void OnSubModuleLoad()
        {
            base.OnSubModuleLoad();
            Harmony harmony = new Harmony("T7_Troop_Unlocker");
            // PatchAll applies every HarmonyPatch-annotated class in this assembly, so the
            // prefixes below take effect only after this call.
            harmony.PatchAll();
        }

        protected override void OnSubModuleUnloaded()
        {
            base.OnSubModuleUnloaded();
        }
    }

    // This causes 7* units to be available to recruit
    [HarmonyPatch(typeof(DefaultCharacterStatsModel), nameof(DefaultCharacterStatsModel.GetTier))]
    public class T7TroopUnlockerPatchCharacterHelper
    {
        /// <summary>
        /// Returning false from a Harmony prefix skips the original GetTier, so __result is the
        /// final tier.
        /// </summary>
        public static bool Prefix(ref int __result, CharacterObject character)
        {
            if (character.IsHero)
            {
                __result = 0;
                return false;
            }

            // Level 31 gives ceil(26/5 = 5.2) = 6, and level 46 gives ceil(8.2) = 9, clamped to 7.
            // Level 3 gives ceil(-0.4), which the Max lifts to 0.
            __result = MathF.Min(MathF.Max(MathF.Ceiling((character.Level - 5) / 5f), 0), 7);
            return false;
        }
    }
}
