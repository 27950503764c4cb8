/*
 * Holds a code and a Hashtable payload. PostProcess parses the "jackpot.top-players-weekly" entry
 * into m_JackPosPrize. The field stays unchanged if the entry is missing, non-string or empty, and
 * becomes 0 if the text does not parse.
 */
using System.Collections;


public class JackPotPrizeDataRoot {

	public int code;
	public Hashtable data;
    public int m_JackPosPrize;

	public JackPotPrizeDataRoot()
	{

	}

    public void PostProcess()
    {
        if(data != null && data.ContainsKey("jackpot.top-players-weekly"))
        {
            string jackpotStr = data["jackpot.top-players-weekly"] as string;
            if(string.IsNullOrEmpty(jackpotStr) == false)
            {
                int.TryParse(jackpotStr, out m_JackPosPrize);
            }
        }
    }
}
