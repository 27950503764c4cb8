using UnityEngine;

namespace ELNONEX.Card {
    /// <summary>
    /// What a card view shows for one sku: name, type and their colours, and the three sprites,
    /// which are loaded and handed to the callback.
    /// </summary>
    public interface ICard {
        string GetCardName();
        Color GetOutlineColor();
        string GetTypeName();
        Color GetTypeColor();
        void GetCardImage(ResourceManager.SpriteLoadedCallback callback);
        void GetCardRarityImage(ResourceManager.SpriteLoadedCallback callback);
        void GetCardNameImage(ResourceManager.SpriteLoadedCallback callback);
    }
}
