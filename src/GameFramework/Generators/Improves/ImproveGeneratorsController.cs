/*
 * Drives the buying of improvements. On startup it replays every improvement already bought, so
 * generators get their multipliers back. On purchase it charges the currency, applies the
 * improvement, advances the offered list and saves both modules. Setup must run before Init, and
 * Init needs the progression's list already built from save data.
 */
using UnityEngine;
using Sirenix.OdinInspector;
using Sirenix.Serialization;
using DG;
using DG.Tweening;
using TMPro;
using UnityEngine.UI;

namespace com.RalleVel.GameFramework.Generators.Improves
{
    public class ImproveGeneratorsController : BetterBehaviour, IRebootable
    {
        private ImproveGeneratorsModule _context;

        public void Setup(ImproveGeneratorsModule context)
        {
            _context = context;
        }

        public void Init()
        {
            // The save holds only the still-offered indexes, so any index below the last one that
            // is not in the list counts as bought.
            var first = _context.Progression.CurrentImprovements[0];
            var last = _context.Progression.CurrentImprovements[_context.Progression.CurrentImprovements.Length - 1];

            // For example, with a list of 3,5,6,…, indexes 0 to 2 and 4 are replayed. The replay
            // uses the one-argument ApplyImprovement, which changes generators without shifting
            // the list or raising events.
            for (int i = 0; i < last.GlobalIndex; i++)
            {
                bool purchased = true;
                
                if (i >= first.GlobalIndex)
                {
                    for (int j = 0; j < _context.Progression.CurrentImprovements.Length; j++)
                    {
                        if (i == _context.Progression.CurrentImprovements[j].GlobalIndex)
                        {
                            purchased = false;
                            break;
                        }
                    }
                }

                if (purchased)
                {
                    var improvement = new Improve(_context, i);
                    _context.Progression.ApplyImprovement(improvement);
                }
            }
        }

        public void PurchaseImprovement(int globalIndex)
        {
            // Finds the index in the offered list. listIndex is the slot that ApplyImprovement
            // then shifts out.
            var current = _context.Progression.GetImprovement(globalIndex, out var listIndex);
            _context.PurchaseCurrency.Substract(current.PurchaseCost);
            _context.Progression.ApplyImprovement(current, listIndex);
            
            // The improvements module and the currency module are both saved. Clear then drops the
            // cached data, so the next Data read reloads it from file.
            _context.Persistence.SaveAsync();
            _context.PurchaseCurrency.Context.Persistence.SaveAsync();
            _context.Persistence.Clear();
        }
        
        /// <summary>
        /// Purchase the specified amount of improvements if the player has enough currency to pay them.
        /// </summary>
        /// <param name="offset">The desired amount of improvements to purchase and the actual number of improvements purchased after the action.</param>
        public double PurchaseImprovements(int startGlobalIndex, double maxPurchaseCost, ref int offset)
        {
            // Walks consecutive global indexes from startGlobalIndex. It stops at the first index
            // that is not offered or that costs more than the remaining budget, and each purchase
            // lowers the budget.
            double finalCost = 0;
            // The limit is inclusive. For example, a start of 10 with an offset of 3 tries indexes
            // 10 through 13.
            var limitIndex = startGlobalIndex + offset;
            offset = 0;

            for (int i = startGlobalIndex; i <= limitIndex; i++)
            {
                var improvement = _context.Progression.GetImprovement(i, out var listIndex);
                
                // Each purchase shifts the list and appends the next index, so the consecutive
                // indexes stay findable.
                if (improvement == null || improvement.PurchaseCost > maxPurchaseCost)
                    break;
                
                finalCost += improvement.PurchaseCost;
                maxPurchaseCost -= improvement.PurchaseCost;
                _context.Progression.ApplyImprovement(improvement, listIndex);
                
                offset++;
            }
            
            // The total is charged once, after the loop.
            _context.PurchaseCurrency.Substract(finalCost);
            _context.Persistence.SaveAsync();
            _context.PurchaseCurrency.Context.Persistence.SaveAsync();
            _context.Persistence.Clear();

            return finalCost;
        }

        public void Reboot()
        {
            // The progression drops its list, so the save writes null indexes and the next setup
            // starts again from index 0.
            _context.Progression.Reboot();
            _context.Persistence.SaveAsync();
            _context.Persistence.Clear();
        }
    }
}
