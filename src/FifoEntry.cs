/*
 * Holds an id, a quantity and a price together. The values are set once in the constructor and can
 * only be read afterwards.
 */
namespace Selletec.ErpLink.VismaGlobal
{
    internal class FifoEntry
    {
        #region fields

        private readonly int _id;
        private readonly int _quantity;
        private readonly double _price;

        #endregion

        #region properties

        public int Id
        {
            get { return _id; }
        }

        public int Quantity
        {
            get { return _quantity; }
        }

        public double Price
        {
            get { return _price; }
        }
        #endregion
        #region constructors

        /// <summary>
        /// Stores the three arguments as given, with no checks on their range or sign.
        /// </summary>
        public FifoEntry(int id, int quantity, double price)
        {
            _id = id;
            _quantity = quantity;
            _price = price;
        }
        #endregion
    }
}
