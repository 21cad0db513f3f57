/*
 * Builds the game's data-table objects from tab-separated rows, or from the loaded tables, and
 * checks what they parse, derive and save. TownData rows go through the Town helper. The save
 * tests write with Serialize into a ByteArrayOutputStream and read the bytes back with Deserialize
 * into a second object built from the same row. The last two tests work on main.AppData objects,
 * one from Play.NewGame and one from GetInstance after LoadResources then LoadTables, so they rest
 * on the real table contents. The landform test also changes that instance's area and stage data.
 */
using data;
using java.io;
using Xunit;

namespace Program.Tests
{
    // The table rows as the game reads them: tab-separated columns in Load's order.
    public class DataTableTests
    {
        // id, field, name, mapchip, chara, items, growthRevise, findsScript, flag
        private static TownData Town(string items, int flag = 0)
        {
            // Only the items column and the flag vary. The field column is -1 and findsScript is
            // empty. Items hold entries split by /, each with eight comma-separated numbers.
            return new TownData("3\t-1\ttown3\t0\t0\t" + items + "\t0\t\t" + flag);
        }

        [Fact]
        public void TownRowFillsMinusOneDefaults()
        {
            TownData town = Town("5,0,-1,-1,-1,-1,-1,-1/6,1,10,2,-1,-1,50,-1");
            // Every -1 in an entry is replaced: in the first entry, positions 2 to 5 become 0, 1,
            // 0, 1 and the last two become 100.
            Assert.Equal(new[] { 5, 0, 0, 1, 0, 1, 100, 100 }, town.items_[0]);
            // The end growth and end count default to the start values, not to 0 and 1.
            Assert.Equal(new[] { 6, 1, 10, 2, 10, 2, 50, 100 }, town.items_[1]);
            // The row's field column is -1, and GetField gives null for it.
            Assert.Null(town.GetField());
        }

        [Fact]
        public void TownStockGrowsLinearlyBetweenThresholds()
        {
            TownData town = Town("5,0,20,2,40,12,100,100");
            // The expected values fit growth thresholds of 2000 and 4000 (the columns 20 and 40
            // times 100). Below 2000 nothing is stocked, 3000 is halfway so the stock is 2 + (12 -
            // 2) / 2 = 7, and past 4000 the count stays at 12.
            Assert.Equal(0, town.GetItemMax(0, 1900));
            Assert.Equal(2, town.GetItemMax(0, 2000));
            Assert.Equal(7, town.GetItemMax(0, 3000));
            Assert.Equal(12, town.GetItemMax(0, 9000));
            // The inverse rounds up to the growth that stocks at least that many.
            Assert.Equal(3000, town.GetItemTownGrowth(0, 7));
            // 9 is 7 above the start count, and each of the 10 steps from 2 to 12 spans 200
            // growth, so 2000 + 7 * 200 = 3400.
            Assert.Equal(3400, town.GetItemTownGrowth(0, 9));
        }

        [Fact]
        public void TownNewGameStartsFoundOnlyWithInitFlag()
        {
            TownData hidden = Town("5,0,0,1,0,1,100,100");
            // The flag column is 0 here, so NewGame leaves the town unfound; FLAG_INIT_FIND makes
            // it start found.
            hidden.NewGame();
            Assert.Equal(TownData.STATE_UNFINDED, hidden.state_);
            TownData found = Town("5,0,0,1,0,1,100,100", TownData.FLAG_INIT_FIND);
            found.NewGame();
            Assert.Equal(TownData.STATE_FINDED, found.state_);
            Assert.Equal(-1, found.stage_);
            Assert.Null(found.GetStage());
        }

        [Fact]
        public void TownStateSurvivesSerialize()
        {
            // Two item entries, matching the two-slot arrays expected after the round trip.
            TownData town = Town("5,0,0,1,0,1,100,100/6,0,0,1,0,1,100,100");
            town.NewGame();
            town.ChangeState(TownData.STATE_FINDED);
            town.growth_ = 4321;
            town.arrivalNoticeMsg_ = true;
            town.buyItemNum_[1] = 3;
            town.salesNum_[0] = 7;
            town.salesTotal_[1] = 99;
            ByteArrayOutputStream os = new ByteArrayOutputStream();
            town.Serialize(os);

            // Built from the same row and reset by NewGame before Deserialize, just as the
            // original was before it was changed and serialized.
            TownData back = Town("5,0,0,1,0,1,100,100/6,0,0,1,0,1,100,100");
            back.NewGame();
            back.Deserialize(new ByteArrayInputStream(os.ToByteArray()));
            Assert.Equal(TownData.STATE_FINDED, back.state_);
            Assert.Equal(4321, back.GetGrowth());
            Assert.True(back.arrivalNoticeMsg_);
            Assert.Equal(new[] { 0, 3 }, back.buyItemNum_);
            Assert.Equal(new[] { 7, 0 }, back.salesNum_);
            Assert.Equal(new[] { 0, 99 }, back.salesTotal_);
        }

        [Fact]
        public void TownFiniteStockGainsOnlyTheGrowthOfItsMaximum()
        {
            TownData town = Town("5,0,0,2,100,12,100,100");
            town.NewGame();
            town.growth_ = 5000;
            // Growth 5000 is halfway from 0 to 10000 (the end column 100 times 100), so the stock
            // is 2 + (12 - 2) / 2 = 7.
            town.UpdateSaleItems();
            Assert.Equal(7, town.salesNum_[0]);
            // Leaves 1 in stock, as if six of the seven had been sold.
            town.salesNum_[0] = 1;
            town.growth_ = 10000;
            town.UpdateSaleItems();
            // Sold stock is not refilled: only the 5 more that the higher growth allows arrive.
            Assert.Equal(6, town.salesNum_[0]);
            // salesTotal_ counts all stock that has arrived, 7 + 5 = 12, whatever has been sold.
            Assert.Equal(12, town.salesTotal_[0]);
        }

        [Fact]
        public void AttributeRowSpreadsEnchantPairsByAttributeId()
        {
            // name, bullet, icon, armsIcon, affinities, enchant pairs, contrary, explain, flag
            AttributeData attr = new AttributeData(2, "attr2\tb\t1\t2\t100,50,200\t3,40/7,15\t4\ttext\t" + AttributeData.FLAG_ATTACK);
            // The id comes from the constructor argument; the row starts at the name.
            Assert.Equal(2, attr.id_);
            Assert.Equal(new[] { 100, 50, 200 }, attr.affinities_);
            // enchantRatio_ has ID_ARMOR slots indexed by attribute id. Pair 3,40 sets slot 3,
            // pair 7,15 sets slot 7, and slots no pair names stay 0.
            Assert.Equal(AttributeData.ID_ARMOR, attr.enchantRatio_.Length);
            Assert.Equal(40, attr.enchantRatio_[3]);
            Assert.Equal(15, attr.enchantRatio_[7]);
            Assert.Equal(0, attr.enchantRatio_[0]);
            Assert.True(attr.Check(AttributeData.FLAG_ATTACK));
        }

        [Fact]
        public void TechnologyStartsAtLevelOneWhenItsFirstLevelupIsUnset()
        {
            // name, icon, levelups, timing, terms, finds, explain, flag
            TechnologyData tech = new TechnologyData(4, "tech4\t0\t-1\t0\t\t\ttext\t" + TechnologyData.FLAG_INIT_FIND);
            // The levelups column is -1, so NewGame starts the tech at level 1. FLAG_INIT_FIND
            // also makes it found and marks it new_.
            tech.NewGame();
            Assert.Equal(1, tech.level_);
            Assert.Equal(TechnologyData.STATE_FINDED, tech.state_);
            Assert.True(tech.new_);
            Assert.False(tech.CheckNotFind());

            TechnologyData other = new TechnologyData(5, "tech5\t0\t3,5\t0\t\t\ttext\t0");
            // With levelups 3,5 and flag 0, the tech starts at level 0 and unfound.
            other.NewGame();
            Assert.Equal(0, other.level_);
            Assert.True(other.CheckNotFind());
            other.level_ = 2;
            ByteArrayOutputStream os = new ByteArrayOutputStream();
            other.Serialize(os);
            TechnologyData back = new TechnologyData(5, "tech5\t0\t3,5\t0\t\t\ttext\t0");
            // NewGame is never called on back; the level set above still comes back as 2, and new_
            // reads false.
            back.Deserialize(new ByteArrayInputStream(os.ToByteArray()));
            Assert.Equal(2, back.level_);
            Assert.False(back.new_);
        }

        [Fact]
        public void ScriptColumnsKeepTextInTheStringTableAndArgumentsAsReferences()
        {
            // Commands are split by / and arguments by commas. A quoted argument, with doubled
            // quotes standing for a quote inside, goes into the static EventData.stringTable_, and
            // the command keeps its index there, so entries persist between tests.
            int[][] script = EventData.ReadScript("2,5,\"say \"\"hi\"\"\"/0,$1,6");
            Assert.Equal(2, script.Length);
            Assert.Equal(new[] { 2, 5 }, new[] { script[0][0], script[0][1] });
            Assert.Equal("say \"hi\"", EventData.stringTable_[script[0][2]]);
            // The same text reuses its entry.
            Assert.Equal(script[0][2], EventData.ReadScript("2,5,\"say \"\"hi\"\"\"")[0][2]);
            // $1 is stored as int.MinValue + 1, apart from plain numbers such as 0 and 6.
            Assert.Equal(new[] { 0, int.MinValue + 1, 6 }, script[1]);
        }

        [Fact]
        public void AreaZeroIsWonByTheNewTeamWithTheArmsOfStageZero()
        {
            // Runs on a new game's real tables with character 8, airplane 0 and parts 10. A
            // balance change to any of them, or to area 0's creatures, can fail it; the stage name
            // in each message tells which stage.
            main.AppData app = Play.NewGame();
            app.Employ(app.characters_[8]);
            game.Airplane airplane = new game.Airplane(app.airplaneData_[0]);
            game.Fighter plane = new game.Fighter();
            plane.Init(2, airplane, 1, app.characters_[8], 0, 100, 100, false, 0);
            game.Parts arms = new game.Parts(app.partsData_[10]);
            foreach (int id in app.areaData_[0].stages_)
            {
                StageData stage = app.stageData_[id];
                foreach (int[] kind in stage.creatures_)
                {
                    game.Fighter creature = new game.Fighter();
                    creature.Init(1, app.creatureData_[kind[0]], stage.GetLevel(), 100, true, 1);
                    // A volley of the arms brings it down at the lowest spread of damage (-20%),
                    int shot = (plane.GetAttackPower(creature, arms, null, null) - creature.GetDefensePower(-1) / 2) * 80 / 100;
                    Assert.True(shot * arms.data_.GetBulletTotal() >= creature.GetStatus(game.Fighter.STATUS_AP), stage.name_);
                    // and three of its hits at the highest (+20%) leave the plane flying.
                    int hit = (creature.GetAttackPower(plane, null, creature.creature_.actionData_[0], null) - plane.GetDefensePower(-1) / 2) * 120 / 100;
                    Assert.True(hit * 3 < plane.GetStatus(game.Fighter.STATUS_AP) + airplane.durability_, stage.name_);
                }
            }
        }

        [Fact]
        public void StageWithoutItsOwnLandformUsesItsArea()
        {
            // Works on the shared instance and loads resources before tables. The values set below
            // stay on its area and stage data afterwards.
            main.AppData app = main.AppData.GetInstance();
            app.LoadResources();
            app.LoadTables();
            StageData stage = app.stageData_[1];
            app.areaData_[stage.area_].baseLandform_ = 4;
            // -1 means the stage has no landform of its own, so GetLandform falls back to the
            // area's baseLandform_, set to 4 above; a set value such as 2 is returned as is.
            stage.landform_ = -1;
            Assert.Equal(4, stage.GetLandform());
            stage.landform_ = 2;
            Assert.Equal(2, stage.GetLandform());
        }
    }
}
