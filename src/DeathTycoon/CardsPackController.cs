using System.Collections.Generic;
using UnityEngine;
using Random = UnityEngine.Random;

namespace com.RalleVel.DeathTycoon
{
    /// <summary>
    /// One card pack ready to be bought or opened: exposes the pack asset's data and draws its
    /// cards from those the player has unlocked.
    /// </summary>
    public class CardsPackController
    {
        private CardsPack _cardsPack;
        private CardsPacksModule _context;

        public CardsPackController(CardsPack cardsPack, CardsPacksModule context)
        {
            _cardsPack = cardsPack;
            _context = context;
        }

        #region Properties

        public CardsPack CardsPack => _cardsPack;
        public string Key => _cardsPack.Key;
        public string Name => _cardsPack.Name;
        public Sprite Icon => _cardsPack.Icon;
        public Sprite Thumbnail => _cardsPack.Thumbnail;
        public Material TextMaterial => _cardsPack.TextMaterial;
        public CardsPackAnimationController CardsPackPrefab => _cardsPack.CardsPackPrefab;
        public int Quantity => _cardsPack.Quantity;
        public int UniqueCards => _cardsPack.UniqueCards;
        public int PurchaseCost => _cardsPack.PurchaseCost;
        public int AtLeastContainsRares => _cardsPack.AtLeastContainsRares;
        public int AtLeastContainsEpics => _cardsPack.AtLeastContainsEpics;
        public int AtLeastContainsLegendaries => _cardsPack.AtLeastContainsLegendaries;

        #endregion

        #region Methods

        /// <summary>
        /// Pays the cost from the purchase currency, saves the economy and opens the pack. The
        /// caller checks the funds first.
        /// </summary>
        public Dictionary<CardModel, int> Purchase()
        {
            _context.PurchaseCurrency.Substract(_cardsPack.PurchaseCost);
            _context.PurchaseCurrency.Context.Persistence.SaveAsync();

            return OpenPack();
        }

        /// <summary>
        /// Draws Quantity cards spread over UniqueCards distinct models (fewer only when fewer are
        /// unlocked), adds them to the player's cards and saves the cards module.
        /// One distinct card of each guaranteed rarity is taken first, rarest first, so UniqueCards
        /// should be at least the number of guaranteed rarities. Extra copies then bring each
        /// guaranteed rarity up to its minimum, and the rest go to the other drawn cards.
        /// Example: Quantity 10, UniqueCards 3, one epic guaranteed gives an epic plus two cards
        /// drawn commons first, with the 7 remaining copies spread over those two.
        /// </summary>
        public Dictionary<CardModel, int> OpenPack()
        {
            Dictionary<CardRarity, List<CardModel>> pools = GetUnlockedCards();
            Dictionary<CardModel, int> cards = new Dictionary<CardModel, int>();
            List<CardModel> fillerCards = new List<CardModel>();

            CardRarity[] guaranteedRarities = { _context.LegendaryRarity, _context.EpicRarity, _context.RareRarity };
            int[] guaranteedQuantities = { _cardsPack.AtLeastContainsLegendaries, _cardsPack.AtLeastContainsEpics, _cardsPack.AtLeastContainsRares };

            int uniqueLeft = Mathf.Min(_cardsPack.UniqueCards, _cardsPack.Quantity, CountCards(pools));
            int copiesLeft = _cardsPack.Quantity;
            CardModel model;

            // One distinct card of each guaranteed rarity.
            for (int i = 0; i < guaranteedRarities.Length; i++)
            {
                if (guaranteedQuantities[i] > 0 && uniqueLeft > 0 && TakeRandom(pools, guaranteedRarities[i], out model))
                {
                    cards.Add(model, 1);
                    uniqueLeft--;
                    copiesLeft--;
                }
            }

            // The other distinct cards, commons while there are any.
            while (uniqueLeft > 0)
            {
                if (!TakeRandom(pools, _context.CommonRarity, out model) && !TakeRandomFromAny(pools, out model))
                {
                    break;
                }

                cards.Add(model, 1);
                fillerCards.Add(model);
                uniqueLeft--;
                copiesLeft--;
            }

            if (cards.Count == 0)
            {
                return cards;
            }

            // Extra copies until each guarantee is met.
            for (int i = 0; i < guaranteedRarities.Length && copiesLeft > 0; i++)
            {
                List<CardModel> rarityCards = GetCardsOfRarity(cards, guaranteedRarities[i]);
                int missing = guaranteedQuantities[i] - rarityCards.Count;

                while (missing > 0 && copiesLeft > 0 && rarityCards.Count > 0)
                {
                    cards[rarityCards[Random.Range(0, rarityCards.Count)]]++;
                    missing--;
                    copiesLeft--;
                }
            }

            // The remaining copies go to the filler cards, or to any drawn card when the pack is
            // made only of guaranteed ones.
            List<CardModel> receivers = fillerCards.Count > 0 ? fillerCards : new List<CardModel>(cards.Keys);
            while (copiesLeft > 0)
            {
                cards[receivers[Random.Range(0, receivers.Count)]]++;
                copiesLeft--;
            }

            AddToPlayerCards(cards);

            return cards;
        }

        /// <summary>
        /// GetUnlockedCards only fills rarities already present as keys, so every rarity a pack
        /// can draw is seeded first.
        /// </summary>
        private Dictionary<CardRarity, List<CardModel>> GetUnlockedCards()
        {
            Dictionary<CardRarity, List<CardModel>> pools = new Dictionary<CardRarity, List<CardModel>>();
            CardRarity[] rarities = { _context.CommonRarity, _context.RareRarity, _context.EpicRarity, _context.LegendaryRarity };

            for (int i = 0; i < rarities.Length; i++)
            {
                if (rarities[i] != null && !pools.ContainsKey(rarities[i]))
                {
                    pools.Add(rarities[i], new List<CardModel>());
                }
            }

            _context.CardsModule.Manager.GetUnlockedCards(ref pools);

            return pools;
        }

        private static int CountCards(Dictionary<CardRarity, List<CardModel>> pools)
        {
            int count = 0;
            foreach (KeyValuePair<CardRarity, List<CardModel>> pool in pools)
            {
                count += pool.Value.Count;
            }

            return count;
        }

        /// <summary>
        /// Removes the drawn card from its pool, so a card is never drawn twice as a distinct one.
        /// </summary>
        private static bool TakeRandom(Dictionary<CardRarity, List<CardModel>> pools, CardRarity rarity, out CardModel model)
        {
            List<CardModel> pool;
            if (rarity == null || !pools.TryGetValue(rarity, out pool) || pool.Count == 0)
            {
                model = null;
                return false;
            }

            int index = Random.Range(0, pool.Count);
            model = pool[index];
            pool.RemoveAt(index);

            return true;
        }

        /// <summary>
        /// Every remaining card has the same chance, whatever its rarity.
        /// </summary>
        private static bool TakeRandomFromAny(Dictionary<CardRarity, List<CardModel>> pools, out CardModel model)
        {
            int index = Random.Range(0, CountCards(pools));
            foreach (KeyValuePair<CardRarity, List<CardModel>> pool in pools)
            {
                if (index < pool.Value.Count)
                {
                    model = pool.Value[index];
                    pool.Value.RemoveAt(index);
                    return true;
                }

                index -= pool.Value.Count;
            }

            model = null;
            return false;
        }

        private static List<CardModel> GetCardsOfRarity(Dictionary<CardModel, int> cards, CardRarity rarity)
        {
            List<CardModel> rarityCards = new List<CardModel>();
            foreach (KeyValuePair<CardModel, int> card in cards)
            {
                if (rarity != null && card.Key.Rarity == rarity)
                {
                    rarityCards.Add(card.Key);
                }
            }

            return rarityCards;
        }

        /// <summary>
        /// Goes through the Card.Quantity setter, so a new card levels up to 1 and listeners hear of
        /// every change before the save.
        /// </summary>
        private void AddToPlayerCards(Dictionary<CardModel, int> cards)
        {
            foreach (KeyValuePair<CardModel, int> drawn in cards)
            {
                Card card = _context.CardsModule.Controller.Cards[drawn.Key];
                card.Quantity += drawn.Value;
            }

            _context.CardsModule.Persistence.SaveAsync();
        }

        #endregion
    }
}
