/*
 * A list of per-stadium GroundBounce and WallBounce values, each row tagged with a stadiumName.
 */
namespace ELNONEX.RB.Data
{
	[System.Serializable]
    public class StadiumPhysicDataRoot
    {
        public StadiumPhysicData[] datas;
    }

	[System.Serializable]
    public class StadiumPhysicData
    {
        public string stadiumName;
        public float GroundBounce;
        public float WallBounce;
    }
}
