using System;
using System.Collections.Generic;
using UnityEngine;
using SCTCommon;

namespace SCTComputer.Contract
{
    /// <summary>
    /// Panneau du contrat : les offres du run, puis le contrat choisi, son avancement et sa prime.
    /// </summary>
    public class ContractBehaviour : MonoBehaviour
    {
        /// <summary>Constructeur exigé par l'injection IL2CPP.</summary>
        public ContractBehaviour(IntPtr pointer) : base(pointer) { }

        /// <summary>Offres du run, remises par ContractUpgrade à chaque nouveau run.</summary>
        internal static List<ContractOffer> Offers = new List<ContractOffer>();

        private readonly SctLayout _layout = new SctLayout();

        private void OnGUI()
        {
            // Le panneau n'existe que pendant un run où l'upgrade est acheté.
            Game game = Game.Instance;
            if (game == null || game._runEnded || UpgradePlugin.Upgrade.Value <= 0) return;

            _layout.Begin(new Rect(20, 20, 380, 600));
            _layout.BeginBox();
            _layout.Header(ComputerUpgrade.Pick("Contrat", "Contract"));
            ContractOffer current = ContractState.Current;
            if (current == null)
            {
                foreach (ContractOffer offer in Offers)
                {
                    _layout.Label(offer.Difficulty + " : " + offer.Describe());
                    if (_layout.Button(ComputerUpgrade.Pick("Choisir", "Choose"))) ContractState.Set(offer);
                }
            }
            else
            {
                int delivered = ContractState.Delivered(current.Resource);
                _layout.Label(current.Describe());
                _layout.Label(ComputerUpgrade.Pick($"Livré : {delivered} / {current.Quantity}", $"Delivered: {delivered} / {current.Quantity}"));
                // Terminer n'est possible qu'une fois la quantité dans le conteneur principal.
                GUI.enabled = delivered >= current.Quantity;
                if (_layout.Button(ComputerUpgrade.Pick("Terminer le contrat", "Complete the contract")))
                {
                    // La prime est versée une fois ; le contrat prend fin sans nouveau choix pour ce run.
                    game.DataPoints += current.Reward;
                    ContractState.Clear();
                    Offers = new List<ContractOffer>();
                }
                GUI.enabled = true;
            }
            _layout.EndBox();
            _layout.End();
        }
    }
}
