/*
 * Brings a Tremol fiscal cash register online. Start calls Init to read connection settings and
 * create the fP client, then opens the device, makes sure VAT rates exist, and reads the status to
 * decide the outcome. The shared _state field goes from Starting to Started, or to Error or
 * CriticalError, after which Stop is called and a DeviceNotStartedException is thrown. Init must
 * run first because the VAT and status commands go through fP.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Brarovo.Front.Api.Data.Device;
using Brarovo.Front.Api.Data.Device.Results;
using Brarovo.Front.Api.Data.Orders;
using Brarovo.Front.Api.Devices;
using Brarovo.Front.Api.Exceptions;
using Brarovo.Front.Api.TremolCashRegister.Helpers;
using Brarovo.Front.Api.MelveLio.Models;
using Brarovo.Front.Api.MelveLio.Resourses;
using Brarovo.Front.Api.MelveLio.TremolExecuteCommands;
using static Brarovo.Front.Api.TremolCashRegister.Helpers.PluginHelpers;

namespace Brarovo.Front.Api.TremolCashRegister.TremolCashRegister
{
	internal sealed partial class TremolCashRegister : ICashRegister
	{
		#region public
		/// <summary>
		/// Старт устройства. Вызывается шаблонами, когда устройство должно само установить соединение и провести инициализацию.
		/// </summary>
		public void Start()
		{
			PluginHelpers.Debug(PluginContext.Log, $"{MethodBase.GetCurrentMethod().Name} :: started.");
			_state = State.Starting;
			try
			{
				Init();
				OpenDevice();
				InitVATRates();
				// status starts as null, so if the lambda never assigns it, the check below treats
				// the device as not started.
				var status = default(StatusRes);
				FiscalCommand(() => ExecuteCommands.ReadStatus(fP, out status));
				// Success needs both a status reply and no FM_error flag. Anything else falls
				// through to the failure path.
				if (status != null && !status.FM_error)
				{
					_state = State.Started;
					PluginContext.Log.Info($"{MethodBase.GetCurrentMethod().Name} :: Device: {DeviceName} ({DeviceId}) was started");
					return;
				}
				PluginContext.Log.InfoFormat($"{MethodBase.GetCurrentMethod().Name} :: Device: {DeviceName} ({DeviceId}) wasn't started.");
				PluginContext.Log.Error($"{MethodBase.GetCurrentMethod().Name} :: Error code - {(int)fP.lastError_Code}, Error text - {fP.lastError_Message}");
				PluginContext.Log.Error($"{MethodBase.GetCurrentMethod().Name} :: ErrorEx code - {(int)fP.lastError_Code}, ErrorEx text - {fP.lastError_Message}");
				_state = State.Error;
				Stop();
				throw new DeviceNotStartedException(Resource.ConnectionFailedString);
			}
			catch (DeviceException e)
			{
				PluginContext.Log.Error($"{MethodBase.GetCurrentMethod().Name}: {DeviceName} ({DeviceId}) was stopped, because printer couldn't be open.");
				// fP can still be null here if Init failed before assigning it, so its error
				// fields are read only when it exists.
				if (fP != null)
				{
					PluginContext.Log.Error($"{MethodBase.GetCurrentMethod().Name} :: Error code - {(int)fP.lastError_Code}, Error text - {fP.lastError_Message}");
					PluginContext.Log.Error($"{MethodBase.GetCurrentMethod().Name} :: ErrorEx code - {(int)fP.lastError_Code}, ErrorEx text - {fP.lastError_Message}");
				}
				PluginContext.Log.Error(e.Message ?? "");
				_state = State.CriticalError;
				Stop();
				throw new DeviceNotStartedException(Resource.ConnectionFailedString);
			}
			catch (Exception e)
			{
				PluginContext.Log.Error($"{MethodBase.GetCurrentMethod().Name}: {DeviceName} ({DeviceId}) internal error.");
				PluginContext.Log.Error(e.Message ?? "");
				_state = State.CriticalError;
				Stop();
				throw new DeviceNotStartedException(Resource.ConnectionFailedString);
			}
		}

		/// <summary>
		/// Programs the five VAT rates only when reading them returns no result. If the device
		/// already answers with rates, they are left unchanged.
		/// </summary>
		private void InitVATRates()
		{
			var resVatRates = default(VATratesRes);
			FiscalCommand(() => ExecuteVAT.ReadVATrates(fP, out resVatRates));
			if (resVatRates != null) return;
			var res = _tremolCashRegisterSettings.FiscalRegisterTaxItems.ToList();
			// Each rate comes from the first settings tax item whose TaxName contains the matching
			// Cyrillic letter, in the order А, Б, В, Г, Д.
			ExecuteVAT.ProgVATrates(fP, OPER_PASS,
				res.FirstOrDefault(x => x.TaxName.Contains('А')).TaxPercent,
				res.FirstOrDefault(x => x.TaxName.Contains('Б')).TaxPercent,
				res.FirstOrDefault(x => x.TaxName.Contains('В')).TaxPercent,
				res.FirstOrDefault(x => x.TaxName.Contains('Г')).TaxPercent,
				res.FirstOrDefault(x => x.TaxName.Contains('Д')).TaxPercent);
		}

		#endregion public
		#region private
		private void Init()
		{
			// The connection counts as COM only when the default connection choice is named
			// exactly "COM".
			_isCom = _tremolCashRegisterSettings.DeviceConnectionChoiceSetting.Values?
				.Where(x => x.IsDefault).FirstOrDefault().Name == "COM";
			_comPort = _tremolCashRegisterSettings.ComPortSetting.Value.ToString();
			_baudRate = _tremolCashRegisterSettings.TremolCashRegisterCOMBaudRate.Values?.
				Where(x => x.IsDefault).FirstOrDefault()?.Label;
			_ipAddress = _tremolCashRegisterSettings.TremolCashIPAddress.Value;
			// An unset port becomes 0 through GetValueOrDefault.
			_ipPort = (int)_tremolCashRegisterSettings.TremolCashIPPort.Value.GetValueOrDefault();
			try
			{
				fP = new FP() { ServerAddress = _address };
			}
			catch(Exception e)
			{
				// The failure is rethrown as DeviceException so that Start's DeviceException
				// handler logs it and stops the device.
				_state = State.Error;
				PluginContext.Log.Error($"{MethodBase.GetCurrentMethod().Name} ::" , e);
				throw new DeviceException(Resource.COMObjectNotFoundString);
			}
		}
		#endregion private
	}
}
