/*
 * Holds three Harmony prefixes that each replace an original game method outright. They randomize
 * how many recruits of a troop appear, choosing fewer for higher tiers. They also pick a
 * conversation representative for a leaderless party as its highest-tier member. Finally, they let
 * regular prisoners up to tier 7 be recruited once their stored XP reaches the model's conformity
 * threshold.
 */
using System.Collections.Generic;

using TaleWorlds.MountAndBlade;
using TaleWorlds.Core;
using TaleWorlds.CampaignSystem;
using TaleWorlds.CampaignSystem.GameComponents;
using TaleWorlds.CampaignSystem.CampaignBehaviors;
using TaleWorlds.CampaignSystem.Party;
using TaleWorlds.CampaignSystem.Roster;
using TaleWorlds.CampaignSystem.Conversation;
using TaleWorlds.Library;
using HarmonyLib;

namespace T7TroopUnlockerHarmony
{
    [HarmonyPatch(typeof(RecruitmentCampaignBehavior), "FindNumberOfMercenariesWillBeAdded")]
    public class T7TroopUnlockerPatchRecruitmentCampaignBehavior
    {
        public static bool Prefix(ref int __result, CharacterObject character, bool dailyUpdate = false)
        {
            // graph degradation of troop available for recruitment by tier.
            int troopTier = Campaign.Current.Models.CharacterStatsModel.GetTier(character);
            int maximumTroopTier = Campaign.Current.Models.CharacterStatsModel.MaxCharacterTier;

            // The range shrinks as tier approaches the maximum. With a maximum of 7 and tier 4,
            // the difference 3 gives a range of 6 to 15.
            int minimumRecruitmentCount = (maximumTroopTier - troopTier) * 2;
            int maximumRecruitmentCount = (maximumTroopTier - troopTier) * 5;
            // Multiplying two uniform floats skews the product toward 0, so counts cluster near
            // the minimum.
            float randomFloat1 = MBRandom.RandomFloat;
            float randomFloat2 = MBRandom.RandomFloat;

            // Daily updates scale the value to a tenth before clamping to at least 1.
            // RoundRandomized then turns a fraction such as 2.3 into 2 or 3.
            __result = MBRandom.RoundRandomized(
                MBMath.ClampFloat(
                    (randomFloat1 * randomFloat2 * (maximumRecruitmentCount - minimumRecruitmentCount) + minimumRecruitmentCount) * (dailyUpdate ? 0.1f : 1f)
                , 1f, maximumRecruitmentCount)
            );
            return false;
        }
    }
}

namespace T7TroopUnlockerHarmony
{
    // Fix: Conversation Bug where you are unable to say certain lines while a crash occur with string empty
    [HarmonyPatch(typeof(ConversationHelper), "GetConversationCharacterPartyLeader")]
    public class T7TroopUnlockerPatchConversationHelper
    {
        public static bool Prefix(ref CharacterObject __result, PartyBase party)
        {
            // A null party gets no speaker, and a party with a hero leader uses that hero.
            if (party == null) {
                __result = null;
                return false;
            }
            else if (party.LeaderHero != null) {
                __result = party.LeaderHero.CharacterObject;
                return false;
            }

            // Pick the highest tier member of the party we find.
            CharacterObject characterObject = null;
            if (party.MemberRoster.TotalManCount > 0) {
                // Iterates over a copied list built from the roster's elements.
                List<TroopRosterElement> troopRoster = new List<TroopRosterElement>(party.MemberRoster.GetTroopRoster());
                foreach (TroopRosterElement t in troopRoster) {
                    // The strict comparison keeps the first element of a given tier. Reaching tier
                    // 7 stops the scan, since no patched tier can exceed it.
                    if (characterObject == null || t.Character.Tier > characterObject.Tier) {
                        characterObject = t.Character;
                        if (characterObject.Tier == 7) {
                            break;
                        }
                    }
                }
            }
            
            // Stays null when the roster has no members.
            __result = characterObject;
            return false;
        }
    }
}

namespace T7TroopUnlockerHarmony
{
    [HarmonyPatch(typeof(DefaultPrisonerRecruitmentCalculationModel), nameof(DefaultPrisonerRecruitmentCalculationModel.IsPrisonerRecruitable))]
    public class T7TroopUnlockerPatchIsPrisonerRecruitable
    {
        public static bool Prefix(ref bool __result, DefaultPrisonerRecruitmentCalculationModel __instance, PartyBase party, CharacterObject character, out int conformityNeeded)
        {
            // The out parameter must be assigned on every path, so rejected characters report zero
            // conformity.
            if (!character.IsRegular || character.Tier > 7)
            {
                conformityNeeded = 0;
                __result = false;
                return false;
            }
            else {
                int prisonerXp = party.MobileParty.PrisonRoster.GetElementXp(character);
                conformityNeeded = __instance.GetConformityNeededToRecruitPrisoner(character);
                // A prisoner becomes recruitable once its accumulated XP reaches the model's
                // conformity requirement.
                __result = prisonerXp >= conformityNeeded;
                return false;
            }
        }
    }
}
