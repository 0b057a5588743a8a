/*
 * Keeps a price and mirrors it into the assigned Text label; SetPrice updates both, and Price
 * returns the stored number.
 */
using PropHunt;
using UnityEngine;
using UnityEngine.UI;

namespace PropHunt.Input.UI
{
    public class BonusPriceUI : MonoBehaviour
    {
        [SerializeField]
        private Text _priceTxt;        
        private int _price;

        public int Price { get { return _price; } }

        public void SetPrice (int price)
        {
            _price = price;
            _priceTxt.text = price.ToString();
        }
    }
}
