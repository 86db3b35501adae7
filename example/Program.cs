// Plays the game's part: loads the module from SubModule.xml, then calls the four patched methods.
using System;
using System.IO;
using TaleWorlds.CampaignSystem;
using TaleWorlds.CampaignSystem.CampaignBehaviors;
using TaleWorlds.CampaignSystem.Conversation;
using TaleWorlds.CampaignSystem.GameComponents;
using TaleWorlds.CampaignSystem.Party;
using TaleWorlds.MountAndBlade;

// Module.Load reads SubModule.xml next to the executable, loads the DLL it names and runs
// OnSubModuleLoad, which must happen before any call below so the four methods are already
// patched.
MBSubModuleBase module = Module.Load(Path.Combine(AppContext.BaseDirectory, "SubModule.xml"));
// The constructor sets Campaign.Current, which CharacterObject.Tier reads, so it must come before
// any Tier is asked for.
new Campaign();
PartyBase party = new PartyBase();
RecruitmentCampaignBehavior recruitment = new RecruitmentCampaignBehavior();
DefaultPrisonerRecruitmentCalculationModel prisoners = new DefaultPrisonerRecruitmentCalculationModel();
foreach (int level in new[] { 1, 6, 11, 16, 21, 26, 31, 36, 45 })
{
    CharacterObject troop = new CharacterObject { Level = level };
    party.MemberRoster.AddToCounts(troop, 10);
    // Only troops below level 30 become prisoners, two men carrying 150 xp, for comparison with
    // the conformity needed.
    if (level < 30) party.MobileParty.PrisonRoster.AddToCounts(troop, 2, 150);
    bool recruitable = prisoners.IsPrisonerRecruitable(party, troop, out int conformityNeeded);
    Console.WriteLine($"level {level}: tier {troop.Tier}, mercenaries {recruitment.FindNumberOfMercenariesWillBeAdded(troop)}, prisoner recruitable {recruitable} (conformity needed {conformityNeeded})");
}
// This party never gets a LeaderHero, and the helper reads party.LeaderHero.CharacterObject, so
// the line only prints if the module's patch has replaced that helper.
Console.WriteLine($"conversation character of the party without a hero leader: level {ConversationHelper.GetConversationCharacterPartyLeader(party).Level}");
Module.Unload(module);
