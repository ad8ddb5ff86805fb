/*
 * Holds three integer price arrays, one each for wardrobe, tournament and showroom looks.
 */
using UnityEngine;

public class PriceExport : ScriptableObject
{
    public int[] WardrobeLookPrice;

    public int[] TournamentLookPrice;

    public int[] ShowroomLookPrice;
}
