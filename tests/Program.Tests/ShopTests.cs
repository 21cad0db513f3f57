using data;
using form;
using game;
using kairo.unity.ui;
using main;
using Xunit;
using static Program.Tests.Play;

namespace Program.Tests
{
    // Shops, items in use and the rewards chosen at random, in a new game as the title starts it.
    public class ShopTests
    {
        private const int TOUCH_ROW = 0x2000000;

        private static SubForm Open(SubForm shop, int chara)
        {
            shop.chara_ = AppData.GetInstance().characters_[chara];
            FormManager.GetInstance().Push(shop);
            Frames(3);
            return shop;
        }

        [Fact]
        public void BuyingTakesTheMoneyAndGivesTheGoodsAndThePawnShopPays()
        {
            AppData app = StartNewGame();
            long money = app.save_.lngs[1];

            // The tool shop: the first row is the tool the opening put on sale.
            SubForm tools = Open(new SubForm(SubForm.TYPE_TOOL_SHOP), 18);
            Key(SELECT);
            Assert.Equal(money - 200, (long)app.save_.lngs[1]);
            Assert.Equal(1L, app.itemData_[20].GetStock());

            // The sell row (last) opens the pawn shop, which pays half the price.
            tools.select_ = tools.aryList_[0].Size() - 1;
            Key(SELECT);
            Assert.Equal(SubForm.TYPE_PAWN_SHOP, Top().type_);
            Key(SELECT);
            Assert.Equal(money - 100, (long)app.save_.lngs[1]);
            Assert.Equal(0L, app.itemData_[20].GetStock());
            FormManager.GetInstance().Pop(Top());
            FormManager.GetInstance().Pop(tools);

            // The weapon shop sells the part the opening put on sale.
            int parts = app.parts_.Size();
            Open(new SubForm(SubForm.TYPE_WEAPON_SHOP), 13);
            Key(SELECT);
            Assert.Equal(parts + 1, app.parts_.Size());
            Assert.Equal(money - 200, (long)app.save_.lngs[1]);
            FormManager.GetInstance().Pop(Top());

            // The plane shop: a second hangar floor, then the first plane bought (its seller
            // stands in the pub).
            app.ExecuteScript(new int[][] { new int[] { 23, 1, 1, 1 } }, false, null, null, 0);
            if (!app.frmGame_.ExistRoomObject(4, app.characters_[12], 0))
            {
                app.frmGame_.AddRoomObject(4, new DataPack(app.characters_[12]), 0, 0, 0, null);
            }
            int planes = app.airplanes_.Size();
            SubForm planeShop = Open(new SubForm(SubForm.TYPE_PLANE_SHOP), 12);
            Key(SELECT);
            Assert.Equal(SubForm.TYPE_BUY_PLANE_SELECT, Top().type_);
            Key(SELECT);
            Key(SELECT);
            Assert.Equal(planes + 1, app.airplanes_.Size());
            Assert.Equal(money - 1200, (long)app.save_.lngs[1]);
            Assert.True(app.Check(8388608L));
            FormManager.GetInstance().Pop(Top());

            // The plane shop's sale list stays open once every plane is sold, and an arrow
            // leaves it empty.
            SubForm sale = new SubForm(SubForm.TYPE_SALE_PLANE_SELECT);
            sale.arg1_ = 2;
            FormManager.GetInstance().Push(sale);
            Frames(3);
            for (int i = 0; i < 10 && sale.list1_.Length > 0; i++)
            {
                Key(SELECT);
                Key(SELECT);
            }
            Assert.Equal(0, app.airplanes_.Size());
            Key(RIGHT);
            Assert.Same(sale, FormManager.GetInstance().GetTopForm());
        }

        [Fact]
        public void TheTownShopSellsItsStockAtItsPriceAndLocksWhatIsSoldOut()
        {
            AppData app = StartNewGame();
            long money = app.save_.lngs[1];
            SubForm shop = new SubForm(SubForm.TYPE_TOWN_SHOP);
            shop.town_ = app.townData_[0];
            Open(shop, 0);

            // Row 0: item 21, two in stock at 150% of its price.
            Assert.Equal(21, ((DataPack)shop.aryList_[0].ElementAt(0)).GetItemData(true).id_);
            Key(SELECT);
            Key(SELECT);
            Assert.Equal(money - 300, (long)app.save_.lngs[1]);
            Assert.Equal(2L, app.itemData_[21].GetStock());
            Assert.Equal(0, app.townData_[0].salesNum_[0]);
            Assert.Equal(0, ((DataPack)shop.aryList_[0].ElementAt(0)).opt_[0]);

            // Sold out: a third press buys nothing.
            Key(SELECT);
            Assert.Equal(2L, app.itemData_[21].GetStock());
        }

        [Fact]
        public void TheLotteryDrawsAPrizeForItsCostAndBuyingMedalsEndsUnpaid()
        {
            AppData app = StartNewGame();
            app.AddPoint(100);
            int points = (int)app.save_.ints[15];
            SubForm lottery = new SubForm(SubForm.TYPE_LOTTERY);
            lottery.lot_ = app.lotData_[2];
            FormManager.GetInstance().Push(lottery);
            Frames(20);
            // One draw paid in points: the count, the machine, the lever; then the prize lands.
            Key(SELECT);
            Frames(10);
            Key(SELECT);
            for (int i = 0; i < 300 && FormManager.GetInstance().GetTopForm() == lottery && lottery.mode_ != 1; i++)
            {
                Key(SELECT);
            }
            Assert.Equal(points - 10, (int)app.save_.ints[15]);
            long prizes = 0;
            foreach (ItemData item in app.itemData_)
            {
                prizes += item.Check(ItemData.FLAG_LOT_NORMAL | ItemData.FLAG_LOT_SPECIAL) ? item.GetStock() : 0;
            }
            Assert.Equal(1L, prizes);
            FormManager.GetInstance().Pop(lottery);

            // The medal shop lists the store's packs; the store answers unpaid and no medal comes.
            int medals = app.GetMedal();
            SubForm shop = Open(new SubForm(SubForm.TYPE_MEDAL_SHOP), 17);
            Assert.Equal(DataPack.TYPE_BILLING, ((DataPack)shop.aryList_[0].ElementAt(0)).type_);
            Key(SELECT);
            while (Top() != shop && Top().type_ != SubForm.TYPE_BUY_BILLING_ITEM)
            {
                Key(SELECT);
            }
            Frames(3);
            Assert.Equal(SubForm.TYPE_BUY_BILLING_ITEM, Top().type_);
            Key(SELECT);
            Assert.NotEqual(SubForm.TYPE_BUY_BILLING_ITEM, Top().type_);
            Assert.Equal(medals, app.GetMedal());
        }

        [Fact]
        public void ATimedToolFromTheBelongingsRunsOutWhenItsTimeIsUp()
        {
            AppData app = StartNewGame();
            app.itemData_[20].AddStock(1);
            FormManager.GetInstance().Push(new SubForm(SubForm.TYPE_BELONGINGS));
            Frames(3);
            Key(TOUCH_ROW);
            Assert.Equal(SubForm.TYPE_USE_TOOL, Top().type_);
            Key(SELECT);

            long[] used = app.GetUsingItem(20);
            Assert.Equal(60000L, used[2]);
            Assert.Equal(20, (int)app.save_.ints[AppData.SAVEI_GET_USETOOL]);
            Assert.Equal(0L, app.itemData_[20].GetStock());

            // A minute later the effect has ended and another timed tool may be used.
            used[1] -= 60000L;
            app.UpdateUsingItems(false);
            Assert.Null(app.GetUsingItem(20));
            Assert.Equal(-1, (int)app.save_.ints[AppData.SAVEI_GET_USETOOL]);
        }

        [Fact]
        public void TheMerchantComesBackWithNewGoodsAsTheDaysGoBy()
        {
            AppData app = StartNewGame();
            app.On(AppData.FLAG_CUSTOM_SHOP);
            app.On(4L);
            app.UpdateGuestChara(true);
            // Sold out: the merchant's goods come back only when he is the guest again on a later day.
            app.shopGoods_.RemoveAllElements();
            for (int day = 0; day < 8 && app.shopGoods_.Size() == 0; day++)
            {
                app.save_.lngs[16] += 86400000L;
                app.UpdateGuestChara(false);
            }
            Assert.Equal(4, (int)app.save_.ints[64]);
            Assert.NotEqual(0, app.shopGoods_.Size());
            for (int i = 0; i < app.shopGoods_.Size(); i++)
            {
                ItemData item = ((DataPack)app.shopGoods_.ElementAt(i)).GetItemData(true);
                Assert.True(item.isSalePumpkin_ || item.category_ == ItemData.CATEGORY_EGG || item.category_ == ItemData.CATEGORY_SEED);
            }
        }

        [Fact]
        public void EachRewardChooserDrawsOnlyWhatItsTableAllows()
        {
            AppData app = StartNewGame();
            for (int i = 0; i < 100; i++)
            {
                ItemData egg = app.RandomChoiceEgg(false, false, false);
                Assert.True(egg.category_ == ItemData.CATEGORY_EGG && egg.priority_ > 0 && egg.rare_ == 0 && !egg.Check(ItemData.FLAG_LOT_SPECIAL));
                Assert.True(app.RandomChoiceEgg(false, true, false).rare_ > 0);
                Assert.True(app.RandomChoiceEgg(true, false, false).Check(ItemData.FLAG_LOT_SPECIAL));
                Assert.Equal(ItemData.CATEGORY_SEED, app.RandomChoiceSeed(false, false).category_);
                ItemData material = app.RandomChoiceMaterial(false, false);
                Assert.True(material.category_ == ItemData.CATEGORY_MATERIAL && material.rare_ == 0);
                Assert.Equal(ItemData.CATEGORY_MEDALSHOP, app.itemData_[app.RandomChoiceCashItem(false)[0]].category_);
                PartsData parts = app.RandomChoiceParts(-1, false, false);
                Assert.True(parts.state_ == 1 && parts.CheckAcquirePossible());
                long money = app.RandomChoiceMoney();
                Assert.True(money >= 50 && money % 50 == 0 && money <= 6250);
                int point = app.RandomChoicePoint();
                Assert.True(point >= 1 && point <= 125);
            }
            // Nothing in the tables is a special seed or a special material.
            Assert.Null(app.RandomChoiceSeed(true, false));
            Assert.Null(app.RandomChoiceMaterial(true, false));
            // The merchant's goods: an egg or a seed, and the found goods the merchant may sell.
            app.SetGuestChara(4, true);
            Assert.True(app.shopGoods_.Size() > 1);
            for (int i = 0; i < app.shopGoods_.Size(); i++)
            {
                ItemData goods = ((DataPack)app.shopGoods_.ElementAt(i)).GetItemData(true);
                Assert.True(i == 0 ? goods.category_ == ItemData.CATEGORY_EGG || goods.category_ == ItemData.CATEGORY_SEED : goods.isSalePumpkin_);
            }
            DataPack reward = app.MakeRandomItem(-6, 1, -1, false, null);
            Assert.Equal(0, reward.GetItemData(true).id_);
            Assert.True(reward.opt_[0] >= 50);
        }
    }
}
