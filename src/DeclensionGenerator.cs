/*
 * Chooses among three word forms by a count's last digits: 21 takes the first, 22 the second, 12
 * and 25 the third.
 */
namespace GarviNor
{
    class DeclensionGenerator
    {
        public string Generate(int number, string nominativ, string genetiv, string plural)
        {
            string[] titles = { nominativ, genetiv, plural };
            int[] cases = { 2, 0, 1, 1, 1, 2 };

            return titles[(number % 100 > 4 && number % 100 < 20) ?
            2 : cases[(number % 10 < 5) ? number % 10 : 5]];
        }
    }
}
