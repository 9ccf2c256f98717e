// Stand-in for Tremol's client library: the typed commands the plug-ins call, each one Do plus
// CreateRes on FPcore.
using System;

namespace LansaNex
{
    public class FP : FPcore
    {
        public string VersionDef => "1.0 (stand-in)";

        public string ServerSetDeviceTcpSettings(string ipAddress, int tcpPort, string password) =>
            CreateRes<string>(Do("ServerSetDeviceTcpSettings", "IPaddress", ipAddress, "TCPport", tcpPort, "Password", password));

        public string ServerSetDeviceSerialPortSettings(string serialPort, int baudRate) =>
            CreateRes<string>(Do("ServerSetDeviceSerialPortSettings", "SerialPort", serialPort, "BaudRate", baudRate));

        public string ServerCloseDeviceConnection() => CreateRes<string>(Do("ServerCloseDeviceConnection"));

        public StatusRes ReadStatus() => CreateRes<StatusRes>(Do("ReadStatus"));

        public CUnumbersRes ReadCUnumbers() => CreateRes<CUnumbersRes>(Do("ReadCUnumbers"));

        public DateTime ReadDateTime() => CreateRes<DateTime>(Do("ReadDateTime"));

        public void OpenReceipt(OptionReceiptFormat optionReceiptFormat, string traderSystemInvNum) =>
            Do("OpenReceipt", "OptionReceiptFormat", optionReceiptFormat, "TraderSystemInvNum", traderSystemInvNum);

        public void OpenCreditNoteWithFreeCustomerData(string companyName, string clientPINnum, string headQuarters, string address,
            string postalCodeAndCity, string exemptionNum, string relatedInvoiceNum, string traderSystemInvNum) =>
            Do("OpenCreditNoteWithFreeCustomerData", "CompanyName", companyName, "ClientPINnum", clientPINnum, "HeadQuarters", headQuarters,
                "Address", address, "PostalCodeAndCity", postalCodeAndCity, "ExemptionNum", exemptionNum,
                "RelatedInvoiceNum", relatedInvoiceNum, "TraderSystemInvNum", traderSystemInvNum);

        public void SellPLUfromExtDB(string namePLU, OptionVATClass optionVATClass, decimal price, string measureUnit, string hsCode,
            string hsName, decimal vatGrRate, decimal quantity, decimal discAddV) =>
            Do("SellPLUfromExtDB", "NamePLU", namePLU, "OptionVATClass", optionVATClass, "Price", price, "MeasureUnit", measureUnit,
                "HSCode", hsCode, "HSName", hsName, "VATGrRate", vatGrRate, "Quantity", quantity, "DiscAddV", discAddV);

        public CurrentReceiptInfoRes ReadCurrentReceiptInfo() => CreateRes<CurrentReceiptInfoRes>(Do("ReadCurrentReceiptInfo"));

        public CloseReceiptRes CloseReceipt() => CreateRes<CloseReceiptRes>(Do("CloseReceipt"));

        public void CancelReceipt() => Do("CancelReceipt");

        public DailyAmountsByVATRes ReadDailyAmountsByVAT() => CreateRes<DailyAmountsByVATRes>(Do("ReadDailyAmountsByVAT"));

        public void DailyReport() => Do("DailyReport");
    }
}
