using data;
using java.io;
using Xunit;

namespace Program.Tests
{
    // The table rows as the game reads them: tab-separated columns in Load's order.
    public class DataTableTests
    {
        [Fact]
        public void AttributeRowSpreadsEnchantPairsByAttributeId()
        {
            // name, bullet, icon, armsIcon, affinities, enchant pairs, contrary, explain, flag
            AttributeData attr = new AttributeData(2, "attr2\tb\t1\t2\t100,50,200\t3,40/7,15\t4\ttext\t" + AttributeData.FLAG_ATTACK);
            Assert.Equal(2, attr.id_);
            Assert.Equal(new[] { 100, 50, 200 }, attr.affinities_);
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
            tech.NewGame();
            Assert.Equal(1, tech.level_);
            Assert.Equal(TechnologyData.STATE_FINDED, tech.state_);
            Assert.True(tech.new_);
            Assert.False(tech.CheckNotFind());

            TechnologyData other = new TechnologyData(5, "tech5\t0\t3,5\t0\t\t\ttext\t0");
            other.NewGame();
            Assert.Equal(0, other.level_);
            Assert.True(other.CheckNotFind());
            other.level_ = 2;
            ByteArrayOutputStream os = new ByteArrayOutputStream();
            other.Serialize(os);
            TechnologyData back = new TechnologyData(5, "tech5\t0\t3,5\t0\t\t\ttext\t0");
            back.Deserialize(new ByteArrayInputStream(os.ToByteArray()));
            Assert.Equal(2, back.level_);
            Assert.False(back.new_);
        }
    }
}
