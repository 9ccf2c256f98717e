using System;
using Brarovo.Front.Api;
using Brarovo.Front.Api.UI;
using System.Linq;
using System.ComponentModel.Composition;
using System.Runtime.CompilerServices;
using Newtonsoft.Json;

namespace Brarovo.Front.Api.MelveLio
{
    public static class Extension
    {

        static JsonSerializerSettings jsonSerializerSettings = new JsonSerializerSettings()
        {
            ReferenceLoopHandling = ReferenceLoopHandling.Ignore
        };

        /// <summary>
        /// Read from the host restaurant's currency on every access, so rounding always follows the
        /// current currency setting.
        /// </summary>
        public static int NumberDecimalDigits
        {
            get
            {
                return Brarovo.Front.Api.PluginContext.Operations.GetHostRestaurant().Currency.FormatInfo.NumberDecimalDigits;
            }
        }
        /// <summary>
        /// Добавление информации (возможно и объекта) в лог в форматированном виде.
        /// Удобно для отладки.
        /// </summary>
        /// <param name="log">Ссылка на лог.</param>
        /// <param name="data">Добавляемые данные.</param>
        /// <param name="ClassName">Автоопределение вызывающего метода</param>
        /// <param name="LineNumber">Автоотпределние вызывающей строки</param>
        /// <param name="filename">Автоотпределние пути к файлу</param>
        public static void Debug(this ILog log, object data, [CallerMemberName] string ClassName = "", [CallerLineNumber] long LineNumber = 0,
            [CallerFilePath] string filename = "")
        {
            // Reference loops are skipped rather than thrown, so object graphs with
            // back-references can still be logged.
            string jsonresult = JsonConvert.SerializeObject(data, jsonSerializerSettings);
            // Only the file name is logged, not the full compile-time path of the caller.
            Debug(log, string.Format("{0} (file:{1} , line {2}) ::\n{3}", ClassName, System.IO.Path.GetFileName(filename), LineNumber, jsonresult));
        }

        /// <summary>
        /// Добавление в лог только в режиме отладки, удобно для отладки в эксплутационном сервере с суженными правами на выгрузку логов.
        /// </summary>
        /// <param name="log">Ссылка на лог.</param>
        /// <param name="text">Текст.</param>
        public static void Debug(this ILog log, string text)
        {
            // Nothing is written unless debug mode is on; the text is logged at Info level with a
            // "(DEBUG)" prefix.
            if (PluginHelpers.DebugMode)
            {
                log.Info("(DEBUG) " + text);
            }
        }

        /// <summary>
        /// Расчет налога с суммы.
        /// </summary>
        public static decimal GetTax(this decimal sumWVat, decimal taxPercent)
        {
            // Extracts the VAT contained in a gross amount: with 116 at 16%, 116 - 116/1.16 = 16.
            // The result is rounded half-to-even to the currency's decimal places.
            return decimal.Round(sumWVat - sumWVat / (1 + taxPercent / 100), NumberDecimalDigits, MidpointRounding.ToEven);
        }

        /// <summary>
        /// Получение ставки НДС по названию налога.
        /// </summary>
        public static decimal GetTaxByName(this string taxName)
        {
            // Compares each entry's VatName to the name; when nothing matches, the default VAT
            // entry is used instead.
            var tax = VatRates.VatList.FirstOrDefault(xx => xx.VatName.Equals(taxName));
            if (tax == null)
            {
                tax = VatRates.VatList.FirstOrDefault(xx => xx.VatName.Equals(PluginHelpers.DefaultVAT));
            }
            return tax.VatValue;
        }

        /// <summary>
        /// Получение ставки НДС по продукту.
        /// </summary>
        public static decimal GetTaxByProductId(this Guid productId)
        {
            // Starts from the default VAT and replaces it only when the product exists and its tax
            // percent matches a listed rate.
            var tax = VatRates.VatList.FirstOrDefault(xx => xx.VatName.Equals(PluginHelpers.DefaultVAT));
            var product = PluginContext.Operations.TryGetProductById(productId);
            if (product != null)
            {
                var productTax = VatRates.VatList.FirstOrDefault(xx => xx.VatValue.Equals(product.TaxPercent));
                if (productTax != null) tax = productTax;
            }
            return tax.VatValue;
        }
        /// <summary>
        /// Округлить сумму.
        /// </summary>
        public static decimal Round(this decimal amount)
        {
            return decimal.Round(amount, NumberDecimalDigits, MidpointRounding.ToEven);
        }

        /// <summary>
        /// Округлить сумму и вернуть в режиме строки для печати.
        /// </summary>
        public static string RoundStr(this decimal amount)
        {
            // Always prints exactly NumberDecimalDigits places, e.g. 5 becomes "5.00" with 2
            // digits. The decimal separator comes from the current culture.
            return amount.Round().ToString("0." + new string('0', NumberDecimalDigits));
        }
        

    }

}
