/*
 * Holds a price amount and a flag telling whether it is in crystals, made by the Crystal or Score
 * factory.
 */
namespace UI.ConfirmBuyPopup
{
  public class Price
  {
    public bool IsCrystals;
    public int Amount;

    public static Price Crystal(int price)
    {
      return new Price()
      {
        Amount = price,
        IsCrystals = true
      };
    }

    /// <summary>
    /// A score price is any price whose crystals flag is false.
    /// </summary>
    public static Price Score(int price)
    {
      return new Price()
      {
        Amount = price,
        IsCrystals = false
      };
    }
  }
}
