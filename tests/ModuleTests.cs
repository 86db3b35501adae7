/*
 * Checks with xUnit that loading the module from SubModule.xml puts Harmony patches on four game
 * methods, and that each patched method gives the expected tiers, mercenary counts, conversation
 * character and prisoner recruitability. The static constructor loads the module and creates the
 * Campaign once, before any test runs, because CharacterObject.Tier reads Campaign.Current and
 * every assertion depends on the patches being in place. All tests share that one load and the
 * global Campaign, and nothing unloads the module.
 */
using System;
using System.IO;
using HarmonyLib;
using TaleWorlds.CampaignSystem;
using TaleWorlds.CampaignSystem.CampaignBehaviors;
using TaleWorlds.CampaignSystem.Conversation;
using TaleWorlds.CampaignSystem.GameComponents;
using TaleWorlds.CampaignSystem.Party;
using TaleWorlds.MountAndBlade;
using Xunit;

public class ModuleTests
{
    // The game loads the module once; every test runs after that load.
    static ModuleTests()
    {
        Module.Load(Path.Combine(AppContext.BaseDirectory, "SubModule.xml"));
        new Campaign();
    }

    [Fact]
    public void LoadingFromSubModuleXmlPatchesAllFourMethods()
    {
        foreach ((Type type, string name) in new[] { (typeof(DefaultCharacterStatsModel), "GetTier"), (typeof(RecruitmentCampaignBehavior), "FindNumberOfMercenariesWillBeAdded"),
            (typeof(ConversationHelper), "GetConversationCharacterPartyLeader"), (typeof(DefaultPrisonerRecruitmentCalculationModel), "IsPrisonerRecruitable") })
            Assert.Contains("T7_Troop_Unlocker", Harmony.GetPatchInfo(type.GetMethod(name)).Owners);
    }

    [Fact]
    public void HeroesAreTierZeroAndTroopsReachTierSeven()
    {
        Hero hero = new Hero();
        hero.CharacterObject.Level = 40;
        // Under the unpatched Level / 10, this hero would be tier 4 and level 36 below would be
        // tier 3, so these expectations hold only with the patched tier.
        Assert.Equal(0, hero.CharacterObject.Tier);
        foreach ((int level, int tier) in new[] { (5, 0), (31, 6), (36, 7), (60, 7) })
            Assert.Equal(tier, new CharacterObject { Level = level }.Tier);
    }

    [Fact]
    public void MercenariesShrinkWithTierAndStayAtLeastOne()
    {
        RecruitmentCampaignBehavior behavior = new RecruitmentCampaignBehavior();
        CharacterObject tier3 = new CharacterObject { Level = 20 }, tier7 = new CharacterObject { Level = 36 };
        // The patched count is random, so it is sampled many times to catch values outside the
        // range; the unpatched fixed 4 would fail the first and third checks.
        for (int i = 0; i < 200; i++)
        {
            Assert.InRange(behavior.FindNumberOfMercenariesWillBeAdded(tier3), 8, 20);
            Assert.InRange(behavior.FindNumberOfMercenariesWillBeAdded(tier3, true), 1, 2);
            Assert.Equal(1, behavior.FindNumberOfMercenariesWillBeAdded(tier7));
        }
    }

    [Fact]
    public void ConversationCharacterIsTheLeaderElseTheFirstHighestTierMember()
    {
        // A null party must give null instead of throwing.
        Assert.Null(ConversationHelper.GetConversationCharacterPartyLeader(null));
        PartyBase party = new PartyBase();
        Assert.Null(ConversationHelper.GetConversationCharacterPartyLeader(party));
        CharacterObject first = new CharacterObject { Level = 16 };
        party.MemberRoster.AddToCounts(new CharacterObject { Level = 10 }, 5);
        party.MemberRoster.AddToCounts(first, 1);
        party.MemberRoster.AddToCounts(new CharacterObject { Level = 20 }, 1);
        // No leader hero is set, so the member with the highest tier is expected; level 16 is
        // added before level 20 and still wins, so the two must share that tier and ties go to the
        // earlier roster entry, while the five level 10 men carry no extra weight.
        Assert.Same(first, ConversationHelper.GetConversationCharacterPartyLeader(party));
        party.LeaderHero = new Hero();
        // Once a leader hero exists, it takes precedence over every roster member.
        Assert.Same(party.LeaderHero.CharacterObject, ConversationHelper.GetConversationCharacterPartyLeader(party));
    }

    [Fact]
    public void PrisonerIsRecruitableOnceItsXpReachesTheConformityNeeded()
    {
        DefaultPrisonerRecruitmentCalculationModel model = new DefaultPrisonerRecruitmentCalculationModel();
        PartyBase party = new PartyBase();
        // A hero prisoner is refused and reports zero conformity needed.
        Assert.False(model.IsPrisonerRecruitable(party, new Hero().CharacterObject, out int conformityNeeded));
        Assert.Equal(0, conformityNeeded);
        CharacterObject troop = new CharacterObject { Level = 20 };
        int needed = model.GetConformityNeededToRecruitPrisoner(troop);
        // The roster xp is one below the conformity needed, which must not be enough.
        party.MobileParty.PrisonRoster.AddToCounts(troop, 1, needed - 1);
        Assert.False(model.IsPrisonerRecruitable(party, troop, out conformityNeeded));
        Assert.Equal(needed, conformityNeeded);
        // AddToCounts with zero men adds the xp to the existing entry, so its xp now equals
        // exactly the conformity needed.
        party.MobileParty.PrisonRoster.AddToCounts(troop, 0, 1);
        Assert.True(model.IsPrisonerRecruitable(party, troop, out _));
    }
}
