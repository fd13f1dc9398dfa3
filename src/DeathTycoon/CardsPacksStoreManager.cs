using UnityEngine;

namespace com.RalleVel.DeathTycoon
{
    /// <summary>
    /// The card packs sold in the store, in display order.
    /// </summary>
    public class CardsPacksStoreManager : MonoBehaviour
    {
        [SerializeField]
        private CardsPack[] _cardsPacks;

        public CardsPack[] CardsPacks => _cardsPacks;
    }
}
