/*
 * Plays the contract panel frame by frame and checks what a chosen contract leaves behind: the
 * stored choice across a reload, and the payout on Complete. After Chosen, each test stocks
 * resources through Host, renders, and clicks either by caption or at a drawn rect.
 */
using SCTComputer;
using SCTComputer.Contract;
using UnityEngine;
using Xunit;

public class ContractPanelTests
{
    /// <summary>
    /// Captions are built with Pick, so buttons are found by their shown text whatever the UI
    /// language.
    /// </summary>
    static readonly string Choose = ComputerUpgrade.Pick("Choisir", "Choose");
    static readonly string Complete = ComputerUpgrade.Pick("Terminer le contrat", "Complete the contract");

    /// <summary>A new run whose second offer is chosen on the panel.</summary>
    static ContractOffer Chosen()
    {
        Play.Boot().Start();
        Play.Frame();
        ContractOffer offer = ContractBehaviour.Offers[1];
        Play.Click(Choose, 1);
        return offer;
    }

    [Fact]
    public void A_chosen_offer_is_stored_and_comes_back_after_a_reload()
    {
        ContractOffer offer = Chosen();
        // A fresh boot with a game file present makes Start a reload, which keeps the stored
        // choice instead of clearing it.
        Play.Boot();
        SaveSystem.GameFile = true;
        Game.Instance.Start();
        ContractOffer current = ContractState.Current;
        Assert.Equal((offer.Resource, offer.Quantity, offer.Reward, (string)null), (current.Resource, current.Quantity, current.Reward, current.Difficulty));
        Assert.Contains(Play.Frame(), d => d.text == offer.Describe());

        // A stored value whose middle field is not a number reads back as no contract.
        PlayerPrefs.SetString("sct.upgrade.contract", "1|x|50");
        Assert.Null(ContractState.Current);
    }

    [Fact]
    public void A_contract_short_of_its_quantity_pays_nothing()
    {
        ContractOffer offer = Chosen();
        // With one unit short, the click must neither pay nor end the contract.
        Host.Stock(offer.Resource, offer.Quantity - 1);
        Play.Frame();
        Play.Click(Complete);
        Assert.Equal(0, Game.Instance.DataPoints);
        Assert.NotNull(ContractState.Current);
    }

    [Fact]
    public void A_complete_contract_pays_its_reward_once_then_ends()
    {
        ContractOffer offer = Chosen();
        Host.Stock(offer.Resource, offer.Quantity);
        Assert.Contains(Play.Frame(), d => d.text.EndsWith($"{offer.Quantity} / {offer.Quantity}"));
        Rect button = GUI.Drawn.Find(d => d.text == Complete).rect;
        // The click lands one unit inside the drawn Complete button, so the same spot can be
        // clicked again after the contract ends.
        var click = new Event { type = EventType.MouseDown, mousePosition = new Vector2(button.x + 1, button.y + 1) };
        Host.Frame(click);
        Assert.Equal(offer.Reward, Game.Instance.DataPoints);
        Assert.Equal(offer.Quantity, ContractState.Delivered(offer.Resource));
        var frame = Host.Frame(new Event { type = EventType.MouseDown, mousePosition = click.mousePosition });
        Assert.Equal(offer.Reward, Game.Instance.DataPoints);
        Assert.DoesNotContain(frame, d => d.kind.Contains("button"));
    }
}
