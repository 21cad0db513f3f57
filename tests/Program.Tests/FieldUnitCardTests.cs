/*
 * Checks three things: the active-gauge speed measured against the field's base speed, a unit that
 * Init turns into a dummy, and what a Card keeps through a Serialize and Deserialize round trip.
 * The speed test replaces field_ on the shared main.AppData instance, so it both depends on and
 * changes that state.
 */
using game;
using game.field;
using java.io;
using Xunit;

namespace Program.Tests
{
    // FieldUnit and Card as the battle and field code use them.
    public class FieldUnitCardTests
    {
        [Fact]
        public void ActiveGaugeSpeedIsPulledTowardTheFieldBase()
        {
            // GetActiveGaugeSpeed is measured here against this field's turnBaseSpeed_ of 100.
            main.AppData.GetInstance().field_ = new Field();
            main.AppData.GetInstance().field_.turnBaseSpeed_ = 100;
            FieldUnit unit = new FieldUnit();
            unit.fighter_ = new Fighter();
            unit.fighter_.status_[3] = 300;
            Assert.Equal(210, unit.GetActiveGaugeSpeed());
            unit.fighter_.status_[3] = 500;
            // The pull is not a fixed fraction: 300 ends 110 above the base, 500 only 160 above
            // it, and 20 is lifted to 70.
            Assert.Equal(260, unit.GetActiveGaugeSpeed());
            unit.fighter_.status_[3] = 20;
            Assert.Equal(70, unit.GetActiveGaugeSpeed());
        }

        [Fact]
        public void DummyUnitIsNeverOnTheField()
        {
            FieldGroup group = new FieldGroup();
            group.type_ = FieldUnit.TYPE_ENEMY;
            FieldUnit dummy = new FieldUnit();
            dummy.Init(2, group);
            // Init with 2 makes the unit a dummy, yet it still takes its group's type; a unit
            // without a group reports 0.
            Assert.Equal(FieldUnit.TYPE_DUMMY, dummy.type_);
            Assert.Equal(FieldUnit.TYPE_ENEMY, dummy.GetGroupType());
            Assert.False(dummy.IsExistFront());
            Assert.False(dummy.IsExistField());
            Assert.Equal(-1, dummy.fukidashiNo_);
            Assert.Equal(0, new FieldUnit().GetGroupType());
        }

        [Fact]
        public void CardKeepsOnlyTypeAndValueInTheSave()
        {
            Card card = new Card(Card.TYPE_HEAL, 4);
            card.comboLevel_ = 2;
            card.visible_ = false;
            card.Draw(new kairo.unity.ui.Graphics(null), 10, 20);
            // The paint position is recorded even for an invisible card.
            Assert.Equal(10, card.paintX_);
            Assert.Equal(20, card.paintY_);

            ByteArrayOutputStream os = new ByteArrayOutputStream();
            card.Serialize(os);
            Card back = new Card();
            back.Deserialize(new ByteArrayInputStream(os.ToByteArray()));
            Assert.Equal(Card.TYPE_HEAL, back.type_);
            Assert.Equal(4, back.value_);
            // Only type_ and value_ are restored. The new Card keeps 0, true and -1 for
            // comboLevel_, visible_ and removeFrame_, whatever the saved card had.
            Assert.Equal(0, back.comboLevel_);
            Assert.True(back.visible_);
            Assert.Equal(-1, back.removeFrame_);
        }
    }
}
