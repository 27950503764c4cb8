/*
 * Keeps one float bucket per AI level and draws shot offsets from the current level's bucket;
 * until Init builds the array, every other method does nothing or returns 0.
 */
using ELNONEX.Collections;

namespace ELNONEX.AI
{
  public class AIShootingAccuracy
  {
    private Bucket<float>[] m_buckets;
    private int m_aiLevel;

    public AIShootingAccuracy()
    {
      // do nothing
    }

    public void Init(int bucketCount, int aiLevel)
    {
      m_buckets = new Bucket<float>[bucketCount];
      ChangeLevel(aiLevel);
    }

    public void ChangeLevel(int aiLevel)
    {
      // Levels at or past the bucket count are ignored, keeping the previous level.
      if (m_buckets != null && aiLevel < m_buckets.Length) {
        m_aiLevel = aiLevel;
      }
    }

    public void SetBucket(Bucket<float> bucket, int level)
    {
      if (m_buckets != null && level < m_buckets.Length) {
        m_buckets[level] = bucket;
        m_buckets[level].Shuffle();
      }
    }

    public float GetNextShotOffset()
    {
      if (m_buckets != null && m_aiLevel < m_buckets.Length) {
        return m_buckets[m_aiLevel].Pick();
      } else {
        return 0f;
      }
    }
  }
}
