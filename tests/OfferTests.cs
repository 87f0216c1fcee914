using System.Linq;
using SCTComputer;
using SCTComputer.Contract;
using Xunit;

public class OfferTests
{
    [Fact]
    public void A_new_run_offers_three_present_ores_sized_from_the_quota()
    {
        // Stone is absent from the map, Diamond has 5 deposits and the Dragon scale is locked.
        Play.Boot(2, 400, 7, (ResourceType.Ruby, 10, 30, false), (ResourceType.Emerald, 10, 30, false),
            (ResourceType.Sapphire, 10, 30, false), (ResourceType.Stone, 10, 0, false),
            (ResourceType.Diamond, 10, 5, false), (ResourceType.DragonScale, 10, 40, true)).Start();
        var offers = ContractBehaviour.Offers;
        Assert.Equal(new[] { ComputerUpgrade.Pick("Facile", "Easy"), ComputerUpgrade.Pick("Moyen", "Medium"), ComputerUpgrade.Pick("Difficile", "Hard") },
            offers.Select(o => o.Difficulty));
        Assert.Equal(new[] { ResourceType.Ruby, ResourceType.Emerald, ResourceType.Sapphire }, offers.Select(o => o.Resource).OrderBy(r => r));
        // 400 × 0.15 / 10, 400 × 0.30 / 10, and 400 × 0.50 / 10 capped at half of 30 deposits.
        Assert.Equal(new[] { 6, 12, 15 }, offers.Select(o => o.Quantity));
        // The configured bases, at tier II's level 1.5.
        Assert.Equal(new[] { 75, 165, 300 }, offers.Select(o => o.Reward));

        var first = offers.Select(o => o.Resource).ToList();
        Host.NewRun();
        Assert.Equal(first, ContractBehaviour.Offers.Select(o => o.Resource));

        // One eligible ore gives one offer, and 40 × 0.15 / 10 rises to the minimum of 3.
        Play.Boot(1, 40, 7, (ResourceType.Ruby, 10, 30, false), (ResourceType.Diamond, 10, 5, false)).Start();
        Assert.Equal(3, Assert.Single(ContractBehaviour.Offers).Quantity);
    }
}
