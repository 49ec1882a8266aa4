/*
 * Extends IapInfo with the price details a store reports, using an empty storage name. Each
 * constructor derives Price, FormattedPrice and CurrencyCode from a different kind of store data.
 */
using System;
using System.Globalization;
using UnityEngine;

namespace Assets.PrisaNor.Plugins
{
    public class StoreIapInfo : IapInfo
    {
        public double Price { get; set; }
        public string FormattedPrice { get; set; }
        public string CurrencyCode { get; set; }

        public StoreIapInfo() : base(string.Empty)
        {
            Price = 0;
            FormattedPrice = string.Empty;
            CurrencyCode = string.Empty;
        }

        public StoreIapInfo(double price, string currencySymbol, string currencyCode) : base(string.Empty)
        {
            Price = price;
            // The text is the number followed by the symbol; for example, 5 and "$" give "5 $".
            FormattedPrice = price + " " + currencySymbol;
            CurrencyCode = currencyCode;
        }

        /// <summary>
        /// Price from store micros (1/1000000 of the currency unit)
        /// </summary>
        public StoreIapInfo(string formattedPrice, string currencyCode, long micros) : base(string.Empty)
        {
            Debug.Log("StoreIapInfo from formattedPrice=" + formattedPrice + "; currencyCode=" + currencyCode + "; micros=" + micros);
            // Micros are divided by one million; for example, 990000 gives 0.99.
            Price = micros / 1000000.0;
            FormattedPrice = formattedPrice;
            CurrencyCode = currencyCode;
            PrintResult();
        }

        public StoreIapInfo(string price, string formattedPrice, string currencyCode) : base(string.Empty)
        {
            Debug.Log("StoreIapInfo from price=" + price + "; formattedPrice=" + formattedPrice + "; currencyCode=" + currencyCode);
            FormattedPrice = formattedPrice;
            try
            {
                // Parsed with the invariant culture, so "1.99" reads as 1.99 on any device; text
                // that fails to parse leaves Price at 0.
                Price = double.Parse(price, CultureInfo.InvariantCulture);
            }
            catch (Exception)
            {
                Price = 0;
            }
            CurrencyCode = currencyCode;
            PrintResult();
        }

        private void PrintResult()
        {
            Debug.Log("StoreIapInfo.PrintResult: Price=" + Price + "; FormattedPrice=" + FormattedPrice + "; CurrencyCode=" + CurrencyCode);
        }
    }
}
