// A plain stand-in for the game, not the game: only the types and members that the module, the
// example and the tests use. A real build references the game's own assemblies in its place.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using TaleWorlds.CampaignSystem;
using TaleWorlds.CampaignSystem.GameComponents;
using TaleWorlds.CampaignSystem.Party;
using TaleWorlds.CampaignSystem.Roster;

namespace TaleWorlds.MountAndBlade
{
    public abstract class MBSubModuleBase
    {
        protected internal virtual void OnSubModuleLoad() { }
        protected internal virtual void OnSubModuleUnloaded() { }
    }

    // The game's part of loading: reads SubModule.xml, loads the DLL it names and starts its class.
    public static class Module
    {
        public static MBSubModuleBase Load(string subModuleXml)
        {
            XElement subModule = XDocument.Load(subModuleXml).Root.Element("SubModules").Element("SubModule");
            Assembly dll = Assembly.LoadFrom(Path.Combine(Path.GetDirectoryName(Path.GetFullPath(subModuleXml)), subModule.Element("DLLName").Attribute("value").Value));
            MBSubModuleBase module = (MBSubModuleBase)Activator.CreateInstance(dll.GetType(subModule.Element("SubModuleClassType").Attribute("value").Value, true));
            module.OnSubModuleLoad();
            return module;
        }

        public static void Unload(MBSubModuleBase module) => module.OnSubModuleUnloaded();
    }
}

namespace TaleWorlds.Library
{
    public static class MathF
    {
        public static int Min(int a, int b) => Math.Min(a, b);
        public static int Max(int a, int b) => Math.Max(a, b);
        public static int Ceiling(float f) => (int)Math.Ceiling(f);
    }

    public static class MBMath
    {
        // The lower bound wins when max < min.
        public static float ClampFloat(float value, float min, float max) => Math.Max(Math.Min(value, max), min);
    }
}

namespace TaleWorlds.Core
{
    public static class MBRandom
    {
        public static float RandomFloat => Random.Shared.NextSingle();

        // Rounds up with a chance equal to the fraction.
        public static int RoundRandomized(float f)
        {
            int floor = (int)Math.Floor(f);
            return floor + (RandomFloat < f - floor ? 1 : 0);
        }
    }
}

namespace TaleWorlds.CampaignSystem
{
    public class CharacterObject
    {
        public int Level;
        public bool IsHero;
        public bool IsRegular => !IsHero;
        public int Tier => Campaign.Current.Models.CharacterStatsModel.GetTier(this);
    }

    public class Hero
    {
        public CharacterObject CharacterObject = new CharacterObject { IsHero = true };
    }

    public class Campaign
    {
        public static Campaign Current { get; private set; }
        public GameModels Models = new GameModels();
        public Campaign() { Current = this; }
    }

    public class GameModels
    {
        public CharacterStatsModel CharacterStatsModel = new DefaultCharacterStatsModel();
    }
}

namespace TaleWorlds.CampaignSystem.GameComponents
{
    public abstract class CharacterStatsModel
    {
        public abstract int MaxCharacterTier { get; }
        public abstract int GetTier(CharacterObject character);
    }

    public class DefaultCharacterStatsModel : CharacterStatsModel
    {
        public override int MaxCharacterTier => 7;
        public override int GetTier(CharacterObject character) => character.Level / 10;
    }

    public class DefaultPrisonerRecruitmentCalculationModel
    {
        public int GetConformityNeededToRecruitPrisoner(CharacterObject character) => (character.Tier + 1) * 50;

        public bool IsPrisonerRecruitable(PartyBase party, CharacterObject character, out int conformityNeeded)
        {
            conformityNeeded = GetConformityNeededToRecruitPrisoner(character);
            // This stub ignores the party and its prison roster and always answers false, filling
            // only conformityNeeded; the game's model does not answer with a constant.
            return false;
        }
    }
}

namespace TaleWorlds.CampaignSystem.CampaignBehaviors
{
    public class RecruitmentCampaignBehavior
    {
        /// <summary>
        /// The stub gives a fixed 4, or 1 on the daily update, whatever the character, while the
        /// game's behavior computes the count instead of returning constants.
        /// </summary>
        public int FindNumberOfMercenariesWillBeAdded(CharacterObject character, bool dailyUpdate = false) => dailyUpdate ? 1 : 4;
    }
}

namespace TaleWorlds.CampaignSystem.Conversation
{
    public static class ConversationHelper
    {
        public static CharacterObject GetConversationCharacterPartyLeader(PartyBase party) => party.LeaderHero.CharacterObject;
    }
}

namespace TaleWorlds.CampaignSystem.Party
{
    public class PartyBase
    {
        public Hero LeaderHero;
        public TroopRoster MemberRoster = new TroopRoster();
        public MobileParty MobileParty = new MobileParty();
    }

    public class MobileParty
    {
        public TroopRoster PrisonRoster = new TroopRoster();
    }
}

namespace TaleWorlds.CampaignSystem.Roster
{
    public class TroopRosterElement
    {
        public CharacterObject Character;
        public int Number, Xp;
    }

    public class TroopRoster
    {
        readonly List<TroopRosterElement> _troops = new List<TroopRosterElement>();
        public int TotalManCount => _troops.Sum(t => t.Number);
        public List<TroopRosterElement> GetTroopRoster() => _troops;
        public int GetElementXp(CharacterObject character) => _troops.Find(t => t.Character == character)?.Xp ?? 0;

        public void AddToCounts(CharacterObject character, int count, int xp = 0)
        {
            TroopRosterElement element = _troops.Find(t => t.Character == character);
            if (element == null) _troops.Add(element = new TroopRosterElement { Character = character });
            element.Number += count;
            element.Xp += xp;
        }
    }
}

namespace TaleWorlds.CampaignSystem.Encounters { class Placeholder { } }
namespace TaleWorlds.CampaignSystem.MapEvents { class Placeholder { } }
namespace TaleWorlds.Localization { class Placeholder { } }
