// Stands in for ObscuredInt of the Code Stage Anti-Cheat Toolkit
// (CodeStage.AntiCheat.ObscuredTypes), which can't be had: an int kept in memory XORed with a key
// of its own, read and written as a plain int through implicit conversions.
namespace CodeStage.AntiCheat.ObscuredTypes
{
	public struct ObscuredInt
	{
		private static readonly System.Random s_random = new System.Random();

		private int m_key;
		private int m_hiddenValue;

		private ObscuredInt(int value)
		{
			lock (s_random)
			{
				m_key = s_random.Next();
			}
			m_hiddenValue = value ^ m_key;
		}

		public static implicit operator ObscuredInt(int value)
		{
			return new ObscuredInt(value);
		}

		public static implicit operator int(ObscuredInt value)
		{
			return value.m_hiddenValue ^ value.m_key;
		}

		public override string ToString()
		{
			return ((int)this).ToString();
		}
	}
}
