using System.Collections.Generic;
using System.Linq;
using Xunit;
using ZalviMex.NetworkData;

namespace Game.Tests
{
    public class SortTests
    {
        static unitCharacter Character(int inId, int inLevel)
        {
            var character = new unitCharacter { Level = inLevel };
            character.Info.ID = inId;
            return character;
        }

        [Fact]
        public void CharactersSortByLevelThenIdInTheChosenDirection()
        {
            var list = new List<unitCharacter> { Character(3, 5), Character(1, 9), Character(2, 5) };
            // The option is looked up by its Name, so it must stay "SortLevel" in the character
            // sort options.
            SortOption byLevel = SortHelper.GetSortOptions(ESortType.SortCharacter).First(x => x.Name == "SortLevel");

            // Levels are 5, 9, 5. Ascending puts the two level-5 characters first with the tie
            // broken by ID (2 before 3), then 9. Descending flips both keys, so the tie goes 3
            // before 2.
            Assert.Equal(new[] { 2, 3, 1 }, SortHelper.Sort(list, byLevel, ESortDirection.Asc).Select(x => x.DataID));
            Assert.Equal(new[] { 1, 3, 2 }, SortHelper.Sort(list, byLevel, ESortDirection.Desc).Select(x => x.DataID));
        }

        [Fact]
        public void UnknownSortFieldsLeaveTheListOrSkipTheKey()
        {
            var list = new List<unitCharacter> { Character(3, 5), Character(1, 5) };
            // When no field is known, the same list instance comes back, not a sorted copy.
            Assert.Same(list, SortHelper.Sort(list, new SortOption { FieldNames = new[] { "NoSuchField" } }, ESortDirection.Asc));
            // An unknown key between known ones is skipped. Both levels are 5, so DataID decides:
            // 1 before 3.
            var sorted = SortHelper.Sort(list, new SortOption { FieldNames = new[] { "Level", "NoSuchField", "DataID" } }, ESortDirection.Asc);
            Assert.Equal(new[] { 1, 3 }, sorted.Select(x => x.DataID));
        }
    }

    public class TakeUpdateTests
    {
        [Fact]
        public void TakesSetRemainingCountsRemoveUsedUpEntriesAndIgnoreUnknownOnes()
        {
            var player = new unitPlayer();
            // The player is put into ManagerSave.Player first because the asserts expect
            // TakeUpdate to change this same object.
            ManagerSave.Player = player;
            var potion = new unitItem { OwnerCount = 5 };
            potion.Info.ID = 10;
            var key = new unitItem { OwnerCount = 1 };
            key.Info.ID = 11;
            player.Items.AddRange(new[] { potion, key });
            player.PlayerCoin = 100;

            // surplusNum is the count left, not the amount taken. 5 becomes 3, 0 removes the key,
            // an ID not held (99) adds nothing, and coin is set to 40 rather than 100 - 40.
            NetworkUpdate.TakeUpdate(new List<Take>
            {
                new Take { kind = (int)E_OwnerKind.Item, id = 10, surplusNum = 3 },
                new Take { kind = (int)E_OwnerKind.Item, id = 11, surplusNum = 0 },
                new Take { kind = (int)E_OwnerKind.Item, id = 99, surplusNum = 7 },
                new Take { kind = (int)E_OwnerKind.Coin, surplusNum = 40 },
                new Take { kind = (int)E_OwnerKind.Character, id = 1, surplusNum = 1 },
            });

            Assert.Equal(3, potion.OwnerCount);
            Assert.Equal(new[] { potion }, player.Items);
            Assert.Equal(40, player.PlayerCoin);
        }
    }
}
