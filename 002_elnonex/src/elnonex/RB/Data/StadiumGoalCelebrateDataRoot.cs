/*
 * A list of goal celebration entries. Each has an sku and strings for the asset path, asset atlas,
 * asset bundle, image name and image atlas.
 */
namespace ELNONEX.RB.Data
{
    [System.Serializable]
    public class StadiumGoalCelebrateDataRoot
    {
        public StadiumGoalCelebrateData[] goalCelebrates;
    }
        
    [System.Serializable]
    public class StadiumGoalCelebrateData
    {
        public string sku;
        public string assetPath;
        public string assetAtlas;
        public string assetBundle;
        public string imageName;
        public string imageAtlas;
    }
}
