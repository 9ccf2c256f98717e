/*
 * Declares option enums whose members map readable names to fixed integer codes, with no logic of
 * their own. In most of them, 48 and 49 equal the character codes of '0' and '1', and
 * OptionVATClass's 65 to 69 equal 'A' to 'E', matching the char literals written out in
 * OptionServerResponse and OptionTransactionType.
 */
namespace LansaNex
{
	public enum OptionAddressType {IP_address=50, Subnet_Mask=51, Gateway_address=52, DNS_address=53}
	public enum OptionAuthenticationType {None=48, PAP=49, CHAP=50, PAP_or_CHAP=51}
	public enum OptionBT {No=48, Yes=49}
	public enum OptionClientReceipt {standard_receipt=48, invoice_client_receipt=49}
	public enum OptionDHCPEnabled {Disabled=48, Enabled=49}
	public enum OptionDeviceType {A_Type=49, B_Type=50}
	public enum OptionGPRS {No=48, Yes=49}
	/// <summary>
	/// The three-member storage enums reuse codes: 12362 appears here and in OptionReadEJStorage,
	/// and 13386 and 12874 appear here and in OptionReportStorage.
	/// </summary>
	public enum OptionInvoiceCopy : int {Reading=12362, Storage_in_External_SD_card_memory=13386, Storage_in_External_USB_Flash_memory=12874}
	public enum OptionIsReceiptOpened {No=48, Yes=49}
	public enum OptionLAN {No=48, Yes=49}
	public enum OptionModule {GSM=48, LANWiFi=49}
	public enum OptionPowerDownInReceipt {No=48, Yes=49}
	public enum OptionReadEJStorage : int {Reading_to_PC=12362, Reading_to_PC_for_JSON=22858}
	public enum OptionReceiptFormat {Brief=48, Detailed=49}
	public enum OptionReportStorage : int {Storage_in_External_SD_card_memory=13386, Storage_in_External_USB_Flash_memory=12874, Storage_in_External_SD_card_memory_for_JSON=22602, Storage_in_External_USB_Flash_memory_for_JSON=30794}
	public enum OptionServerResponse {At_send_EOD='Z', At_send_receipt='R'}
	public enum OptionTCPAutoStart {No=48, Yes=49}
	public enum OptionTransactionType {Status='s', Error_Code='c', Error_Message='m', Exception_Message='e'}
	public enum OptionUsedModule {LAN_module=49, WiFi_module=50}
	public enum OptionVATClass {VAT_Class_A=65, VAT_Class_B=66, VAT_Class_C=67, VAT_Class_D=68, VAT_Class_E=69}
	public enum OptionWiFi {No=48, Yes=49}
}
