/*
 * Describes one objective: the generator level it requires and its reward, either hard currency or
 * a cards pack, with the inspector showing only the field for the chosen reward type. Both
 * ClaimReward overloads grant the reward through the module. The out overload also returns the
 * opened pack's controller and card quantities for display.
 */
using Sirenix.OdinInspector;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace com.RalleVel.DeathTycoon
{
    [Serializable]
    public class Objective
    {
        //EXTERNALS
        public enum ERewardType { Currency, CardsPack }

        //VARIABLES AND PROPERTIES
        [SerializeField]
        private uint _requiredGeneratorLevel;
        [SerializeField]
        private ERewardType _rewardType;
        [SerializeField, ShowIf("_rewardType", ERewardType.Currency, true)]
        private int _currencyReward;
        [SerializeField, ShowIf("_rewardType", ERewardType.CardsPack, true)]
        private CardsPack _cardsPackReward;
        /// <summary>
        /// Not serialized; Initialize sets it from the objective's position when the model loads,
        /// and it is compared with the controller's reward index.
        /// </summary>
        private int _index;

        public uint RequiredGeneratorLevel => _requiredGeneratorLevel;
        public ERewardType RewardType => _rewardType;
        public int CurrencyReward => _currencyReward;
        public CardsPack CardsPackReward => _cardsPackReward;
        public int Index => _index;

        public void Initialize(int index)
        {
            _index = index;
        }

        //METHODS
        public void ClaimReward(ObjectivesModule context, out CardsPackController cardsPackController, out Dictionary<CardModel, int> cardsQuantity)
        {
            // Both outs start as null, so a currency reward returns nulls.
            cardsPackController = null;
            cardsQuantity = null;
            switch (_rewardType)
            {
                case ERewardType.Currency:
                    context.RewardCurrency.Add(_currencyReward);
                    context.RewardCurrency.Context.Persistence.SaveAsync();
                    break;
                case ERewardType.CardsPack:
                    cardsPackController = new CardsPackController(_cardsPackReward, context.CardsPack);
                    cardsQuantity = cardsPackController.OpenPack();
                    break;
            }
        }

        public void ClaimReward(ObjectivesModule context)
        {
            switch (_rewardType)
            {
                case ERewardType.Currency:
                    context.RewardCurrency.Add(_currencyReward);
                    context.RewardCurrency.Context.Persistence.SaveAsync();
                    break;
                case ERewardType.CardsPack:
                    // Opening the pack here decides the card quantities; this overload opens it
                    // the same way but discards them.
                    CardsPackController controller = new CardsPackController(_cardsPackReward, context.CardsPack);
                    controller.OpenPack();
                    break;
            }
        }
    }
}
