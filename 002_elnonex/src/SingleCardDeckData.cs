/*
 * One deck of four card identifiers, stored as strings.
 */
using System;

[Serializable]
public class SingleCardDeckData
{
    public string card_0;

    public string card_1;

    public string card_2;

    public string card_3;
}
