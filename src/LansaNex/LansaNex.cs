/*
 * Plain result containers: each class groups auto-implemented properties that one caller fills and
 * another reads, with no methods, validation or shared state. Several classes pair a decimal
 * length with a string, and several split values into five groups A to E. Nothing here ties those
 * values together, so a length, a total or a flag stays whatever was last assigned. Unset
 * properties keep their defaults: null strings, zero decimals and false flags.
 */
using System;

namespace LansaNex
{
    public class CUnumbersRes
    {
        public string SerialNumber { get; set; }
        public string PINnumber { get; set; }
    }

    public class HTTPS_ServerRes
    {
        /// <summary>
        /// The length is a separate decimal, and setting Address does not update it, so a caller
        /// that changes one must set the other to match.
        /// </summary>
        public decimal ParamLength { get; set; }
        public string Address { get; set; }
    }

    public class GPRS_APNRes
    {
        public decimal gprsAPNlength { get; set; }
        public string APN { get; set; }
    }

    public class GPRS_UsernameRes
    {
        public decimal gprsUserNameLength { get; set; }
        public string Username { get; set; }
    }

    public class DeviceTCP_AddressesRes
    {
        public OptionAddressType OptionAddressType { get; set; }
        public string DeviceAddress { get; set; }
    }
   
    public class DiagnosticsRes
    {
        public OptionDeviceType OptionDeviceType { get; set; }
        public string SDIdxPos { get; set; }
        public string LastInvoiceCUNum { get; set; }
        public string LastInvoiceDate { get; set; }
        public string LastEODDate { get; set; }
        public string InvoicesSent { get; set; }
    }

    public class VATratesRes
    {
        /// <summary>
        /// These are five independent rates, one per group from A to E, and no range or ordering is
        /// enforced among them.
        /// </summary>
        public decimal VATrateA { get; set; }
        public decimal VATrateB { get; set; }
        public decimal VATrateC { get; set; }
        public decimal VATrateD { get; set; }
        public decimal VATrateE { get; set; }
    }

    public class LastAndTotalReceiptNumRes
    {
        public string LastCUInvoiceNum { get; set; }
        public decimal LastReceiptNum { get; set; }
    }

    public class CloseReceiptRes
    {
        public string InvoiceNum { get; set; }
        public string QRcode { get; set; }
    }

    public class InfoFromLastServerCommunicationRes
    {

        public OptionServerResponse OptionServerResponse { get; set; }
        public OptionTransactionType OptionTransactionType { get; set; }
        /// <summary>
        /// Message holds a decimal, not text.
        /// </summary>
        public decimal Message { get; set; }
    }

    public class DeviceModuleSupportByFirmwareRes
    {
        public OptionLAN OptionLAN { get; set; }
        public OptionWiFi OptionWiFi { get; set; }
        public OptionGPRS OptionGPRS { get; set; }
        public OptionBT OptionBT { get; set; }
    }

    public class WiFi_PasswordRes
    {
        public decimal PassLength { get; set; }
        public string Password { get; set; }
    }

    public class NTP_AddressRes
    {
        public decimal AddressLen { get; set; }
        public string NTPAddress { get; set; }
    }

    public class DailyAmountsByVATRes
    {
        public decimal SaleAmountVATGrA { get; set; }
        public decimal SaleAmountVATGrB { get; set; }
        public decimal SaleAmountVATGrC { get; set; }
        public decimal SaleAmountVATGrD { get; set; }
        public decimal SaleAmountVATGrE { get; set; }
        /// <summary>
        /// TurnoverAmountVAT is stored, not summed from the five sale groups above, so it can
        /// disagree with them if it is filled inconsistently.
        /// </summary>
        public decimal TurnoverAmountVAT { get; set; }
        public decimal RefundAmountVATGrA { get; set; }
        public decimal RefundAmountVATGrB { get; set; }
        public decimal RefundAmountVATGrC { get; set; }
        public decimal RefundAmountVATGrD { get; set; }
        public decimal RefundAmountVATGrE { get; set; }
        /// <summary>
        /// In the same way, TurnoverRefAmountVAT is not derived from the five refund groups.
        /// </summary>
        public decimal TurnoverRefAmountVAT { get; set; }
    }

    public class CurrentReceiptInfoRes
    {
        public OptionIsReceiptOpened OptionIsReceiptOpened { get; set; }
        public string SalesNumber { get; set; }
        /// <summary>
        /// The subtotals are plain stored values, and nothing here clears them or checks them
        /// against OptionIsReceiptOpened.
        /// </summary>
        public decimal SubtotalAmountVATGA { get; set; }
        public decimal SubtotalAmountVATGB { get; set; }
        public decimal SubtotalAmountVATGC { get; set; }
        public decimal SubtotalAmountVATGD { get; set; }
        public decimal SubtotalAmountVATGE { get; set; }
        public OptionReceiptFormat OptionReceiptFormat { get; set; }
        public OptionClientReceipt OptionClientReceipt { get; set; }
        public OptionPowerDownInReceipt OptionPowerDownInReceipt { get; set; }
        public decimal reserved5 { get; set; }
    }

    public class StatusRes
    {
        /// <summary>
        /// Each of the nineteen flags is a separate bool, so any combination can be set. That
        /// includes SD_card_near_full together with SD_card_full, or Missing_SD_card together with
        /// Wrong_SD_card.
        /// </summary>
        public bool Power_down_in_opened_fiscal_receipt { get; set; }
        public bool DateTime_not_set { get; set; }
        public bool DateTime_wrong { get; set; }
        public bool RAM_reset { get; set; }
        public bool Hardware_clock_error { get; set; }
        public bool Reports_registers_Overflow { get; set; }
        public bool Opened_Fiscal_Receipt { get; set; }
        public bool Receipt_Invoice_Type { get; set; }
        public bool SD_card_near_full { get; set; }
        public bool SD_card_full { get; set; }
        public bool CU_fiscalized { get; set; }
        public bool CU_produced { get; set; }
        public bool Paired_with_TIMS { get; set; }
        public bool Unsent_receipts { get; set; }
        public bool No_Sec_IC { get; set; }
        public bool No_certificates { get; set; }
        public bool Service_jumper { get; set; }
        public bool Missing_SD_card { get; set; }
        public bool Wrong_SD_card { get; set; }
    }

    public class TCP_PasswordRes
    {
        /// <summary>
        /// This has the same length-plus-string shape as WiFi_PasswordRes and GPRS_PasswordRes but
        /// is a separate type, so values do not convert between them.
        /// </summary>
        public decimal PassLength { get; set; }
        public string Password { get; set; }
    }

    public class GPRS_PasswordRes
    {
        public decimal PassLength { get; set; }
        public string Password { get; set; }
    }

    public class SpecificMessageRes
    {
        public string MessageNum { get; set; }
        /// <summary>
        /// An unset DateTime stays at default(DateTime), and a reader cannot tell that apart from
        /// an explicitly assigned default.
        /// </summary>
        public DateTime DateTime { get; set; }
        public string Type { get; set; }
        public string Code { get; set; }
        public string MessageText { get; set; }
    }

    public class DeviceModuleSupportRes
    {
        /// <summary>
        /// This has the same four properties as DeviceModuleSupportByFirmwareRes, but the two types
        /// are unrelated, so copying between them has to go property by property.
        /// </summary>
        public OptionLAN OptionLAN { get; set; }
        public OptionWiFi OptionWiFi { get; set; }
        public OptionGPRS OptionGPRS { get; set; }
        public OptionBT OptionBT { get; set; }
    }

    public class WiFi_NetworkNameRes
    {
        public decimal WiFiNameLength { get; set; }
        public string WiFiNetworkName { get; set; }
    }
}
