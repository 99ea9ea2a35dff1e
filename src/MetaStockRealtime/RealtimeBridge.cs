using DdeFeed;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Net;
using System.Windows.Forms;
using Vellanex.EvleLin;
using Vellanex.EvleLin.Log;
using static Vellanex.EvleLin.WSDataSet;
using Vellanex.Lib.Delivery.HTTP.Client;
using BridgeHosting;
using Vellanex.EvleLin.LoginState;
using Microsoft.Win32;
using TickTracking;
using SymbolCatalog;

namespace MetaStockRealtime
{
	internal class RealtimeBridge : IDisposable
	{
		private void OnInvalidCredentials()
		{
			StatusManager.Instance.RegisterLine(Grupo.Critical, Modulo.MetaStockAdvisor, "Credencial inválida...");
			bool flag = this.StatusChanged != null;
			if (flag)
			{
				this.StatusChanged(this, new EventArgs());
			}
		}

		private void RaiseChartUpdate(string symbol, HistoryNeededEvent eventType)
		{
			bool flag = this.ChartUpdateRequested != null;
			if (flag)
			{
				this.ChartUpdateRequested(symbol, eventType);
			}
		}

		private void CreateDdeClient(ISynchronizeInvoke synchronizer)
		{
			StatusManager.Instance.RegisterLine(Grupo.Warning, Modulo.MetaStockAdvisor, "Baixando Lista de Ativos disponíveis...");
			SymbolStore store = new SymbolStore();
			this.DdeClient = new DdeFeedClient(store, synchronizer, true);
			this.DdeClient.QuoteReceived += this.OnDdeQuote;
			StatusManager.Instance.RegisterLine(Grupo.Warning, Modulo.MetaStockAdvisor, "Registrando ativos disponíveis no servidor Quotehouse...");
			this.WriteSymbolFiles(store);
		}

		/// <summary>
		/// Runs the feeder check first so the web feed exists in both login modes. DDE is created
		/// and enabled only when auto-login is off; otherwise an existing client is disabled.
		/// </summary>
		public void InitializeDde(ISynchronizeInvoke synchronizer)
		{
			this.EnsureFeeder();
			bool flag = !LoginState2.GetInstance().GetAutoLogin();
			if (flag)
			{
				bool flag2 = this.DdeClient == null;
				if (flag2)
				{
					this.CreateDdeClient(synchronizer);
				}
				// Subscribes symbols queued before the client existed. The list is not cleared, so
				// a later call subscribes them again.
				foreach (string stock in this.pendingSymbols)
				{
					this.DdeClient.Subscribe(stock);
				}
				StatusManager.Instance.RegisterLine(Grupo.Warning, Modulo.MetaStockAdvisor, "Ativando DDE...");
				this.DdeClient.IsEnabled = true;
			}
			else
			{
				bool flag3 = this.DdeClient != null;
				if (flag3)
				{
					StatusManager.Instance.RegisterLine(Grupo.Warning, Modulo.MetaStockAdvisor, "Desativando DDE...");
					this.DdeClient.IsEnabled = false;
				}
			}
			StatusManager.Instance.RegisterLine(Grupo.Warning, Modulo.MetaStockAdvisor, "Inicialização completada!");
		}

		/// <summary>
		/// The order matters. DDE comes first when auto-login is off, then the feeder, then
		/// HyperServer. Registry and symbol file setup follow only after the server start is
		/// attempted. Any exception skips the remaining setup and is only logged.
		/// </summary>
		public RealtimeBridge(ISynchronizeInvoke synchronizer)
		{
			this.synchronizer = synchronizer;
			bool flag = !LoginState2.GetInstance().GetAutoLogin();
			if (flag)
			{
				StatusManager.Instance.ativado = true;
				this.CreateDdeClient(synchronizer);
				StatusManager.Instance.RegisterLine(Grupo.Warning, Modulo.MetaStockAdvisor, "Ativando DDE...");
				this.DdeClient.IsEnabled = true;
			}
			this.EnsureFeeder();
			try
			{
				HyperServer.Start();
				bool flag2 = HyperServer.Started();
				if (flag2)
				{
					BridgeRegistry.Register(this);
					HyperServer.OnRequestTicks += this.ForceStartTick;
					HyperServer.OnCancelTicks += this.ForceStopTick;
				}
				else
				{
					StatusManager.Instance.RegisterLine(Grupo.Critical, Modulo.MetaStockAdvisor, "Falha na inicialização do Serviço de provedor de dados.");
					// Failing to start the provider service is reported as a rights problem, and
					// the application is asked to exit.
					MessageBox.Show("Por favor, abra o EvleLin como administrador ( Direitos elevados )");
					Application.Exit();
				}
				this.ConfigureCache();
				this.ConfigureRealtime();
				this.ConfigureDefaultPeriodicity();
				List<string> folders = this.GetDownloaderFolders();
				this.ResetSymbolFiles(folders);
				StatusManager.Instance.RegisterLine(Grupo.Warning, Modulo.MetaStockAdvisor, "Inicialização completada!");
			}
			catch
			{
				StatusManager.Instance.RegisterLine(Grupo.Critical, Modulo.MetaStockAdvisor, "Erro ao iniciar Comunicação com MetaStock...");
			}
		}

		public void ForceStartTick(string symbol)
		{
			StatusManager.Instance.RegisterInternalLog(symbol, "FORCE START TICK " + symbol + "  às " + TimeSpan.FromTicks(DateTime.Now.TimeOfDay.Ticks).ToString());
			this.StartSymbol(symbol, true);
		}

		/// <summary>
		/// A forced stop is ignored for symbols the advisor still lists.
		/// </summary>
		public void ForceStopTick(string symbol)
		{
			bool flag = !this.Advisor.Symbols.Contains(symbol);
			if (flag)
			{
				StatusManager.Instance.RegisterInternalLog(symbol, "FORCE STOP TICK " + symbol + "  às " + TimeSpan.FromTicks(DateTime.Now.TimeOfDay.Ticks).ToString());
				this.StopSymbol(symbol, true);
			}
		}

		public static string GetRealtimeUrl()
		{
			string result = "http://delivery.example";
			string environmentVariable = Environment.GetEnvironmentVariable("TZMSREALTIMEURL");
			bool flag = !string.IsNullOrEmpty(environmentVariable);
			if (flag)
			{
				result = environmentVariable;
			}
			return result;
		}

		/// <summary>
		/// Creates the feeder and its handlers once. Later calls only restart the realtime stream,
		/// and only when auto-login is off.
		/// </summary>
		private void EnsureFeeder()
		{
			bool flag = this.Feeder == null;
			if (flag)
			{
				this.Feeder = new VellanexFeeder();
				this.Feeder.OnStatusChange += this.OnFeederStatusChange;
				this.Feeder.OnHistoryNeeded += this.OnHistoryNeeded;
				this.Feeder.OnNewTick += this.OnNewTick;
				this.Feeder.Online = !LoginState2.GetInstance().GetAutoLogin();
			}
			else
			{
				bool flag2 = !LoginState2.GetInstance().GetAutoLogin();
				if (flag2)
				{
					HTTPClient.StartRealtime();
				}
			}
		}

		/// <summary>
		/// A successful connection clears the remember-password flag, and a "notfound" status sets
		/// it. "denied" goes through the invalid credentials path, which raises StatusChanged.
		/// </summary>
		private void OnFeederStatusChange(HTTPClient.RealtimeConnectionStatus status, HttpStatusCode statusCode, string message)
		{
			bool flag = status == HTTPClient.RealtimeConnectionStatus.ok;
			if (flag)
			{
				bool flag2 = LoginState2.GetInstance().GetRememberPassword();
				if (flag2)
				{
					LoginState2.GetInstance().SetRememberPassword(false);
				}
			}
			else
			{
				bool flag3 = status == HTTPClient.RealtimeConnectionStatus.notfound;
				if (flag3)
				{
					bool flag4 = !LoginState2.GetInstance().GetRememberPassword();
					if (flag4)
					{
						LoginState2.GetInstance().SetRememberPassword(true);
					}
					StatusManager.Instance.RegisterLine(Grupo.Critical, Modulo.MetaStockAdvisor, message);
				}
				else
				{
					bool flag5 = status == HTTPClient.RealtimeConnectionStatus.denied;
					if (flag5)
					{
						this.OnInvalidCredentials();
					}
				}
			}
		}

		private void OnNewTick()
		{
			// Each OnNewTick event takes exactly one tick from the feeder queue.
			HTTPClient.Tick tick = this.Feeder.SafeDequeue();
			// Ticks with status "H" or type Ultimo go straight to the advisor, skipping the
			// running, auction and TickRegistry checks and never reaching HyperServer.
			bool flag = tick.Status == "H" || tick.Type == HTTPClient.TickType.Ultimo;
			if (flag)
			{
				this.AdviseTick(tick);
			}
			else
			{
				DateTime timestamp = tick.Timestamp;
				// Web ticks are processed only when auto-login is off. Otherwise they are dequeued
				// and discarded with a log line.
				bool flag2 = !LoginState2.GetInstance().GetAutoLogin();
				if (flag2)
				{
					bool flag3 = this.Feeder.IsStockRunning(tick.Stock);
					if (flag3)
					{
						StatusManager.Instance.RegisterInternalLog(tick.Stock, string.Concat(new string[]
						{
							"Recebido: (",
							timestamp.ToString(),
							"   ",
							tick.OrderNumber.ToString(),
							"   ",
							tick.Last.ToString(),
							"   ",
							tick.TradeVolume.ToString(),
							") às ",
							TimeSpan.FromTicks(DateTime.Now.TimeOfDay.Ticks).ToString()
						}));
						bool flag4 = tick.Status.Equals("L");
						if (flag4)
						{
							StatusManager.Instance.RegisterInternalLog(tick.Stock, string.Concat(new string[]
							{
								"LEILAO ",
								timestamp.ToString(),
								"   ",
								tick.OrderNumber.ToString(),
								"   ",
								tick.Last.ToString(),
								"   ",
								tick.TradeVolume.ToString(),
								"   às ",
								TimeSpan.FromTicks(DateTime.Now.TimeOfDay.Ticks).ToString()
							}));
							// The auction chart update fires only once per symbol per calendar
							// day. Later auction ticks with the same date only refresh the stored
							// date.
							bool flag5 = !this.auctionDates.ContainsKey(tick.Stock) || this.auctionDates[tick.Stock] != timestamp.Date;
							if (flag5)
							{
								this.RaiseChartUpdate(tick.Stock, HistoryNeededEvent.Auction);
							}
							bool flag6 = !this.auctionDates.ContainsKey(tick.Stock);
							if (flag6)
							{
								this.auctionDates.Add(tick.Stock, timestamp.Date);
							}
							else
							{
								this.auctionDates[tick.Stock] = timestamp.Date;
							}
						}
						else
						{
							bool useAfterMarket = Configuracoes.LoadUseAfterMarket();
							bool isAfterMarket = tick.Status.Equals("A");
							bool useAfterHours = Configuracoes.LoadUseAfterHours();
							bool isAfterHours = tick.Status.Equals("1");
							// TickRegistry decides acceptance. Only Put results are forwarded, and
							// after-market ("A") and after-hours ("1") ticks also need their
							// setting enabled. Every result is still logged.
							TickCheck check = TickRegistry.CheckTick(tick);
							bool flag9 = check == TickCheck.Put && (useAfterMarket || !isAfterMarket) && (useAfterHours || !isAfterHours);
							if (flag9)
							{
								this.SendTick(tick);
							}
							StatusManager.Instance.RegisterInternalLog(tick.Stock, string.Concat(new string[]
							{
								check.ToString(),
								"  ",
								timestamp.ToString(),
								"   ",
								tick.OrderNumber.ToString(),
								"   ",
								tick.Last.ToString(),
								"   ",
								tick.TradeVolume.ToString(),
								"   às ",
								TimeSpan.FromTicks(DateTime.Now.TimeOfDay.Ticks).ToString()
							}));
						}
					}
				}
				else
				{
					StatusManager.Instance.RegisterInternalLog(tick.Stock, string.Concat(new string[]
					{
						"offline discard  ",
						timestamp.ToString(),
						"   ",
						tick.OrderNumber.ToString(),
						"   ",
						tick.Last.ToString(),
						"   ",
						tick.TradeVolume.ToString(),
						"   às ",
						TimeSpan.FromTicks(DateTime.Now.TimeOfDay.Ticks).ToString()
					}));
				}
			}
		}

		/// <summary>
		/// HyperServer and the advisor must be called on the synchronizer's thread. Calls from feed
		/// threads re-enter through Invoke, which blocks until the UI thread runs it.
		/// </summary>
		private void SendTick(HTTPClient.Tick tick)
		{
			bool invokeRequired = this.synchronizer.InvokeRequired;
			if (invokeRequired)
			{
				this.synchronizer.Invoke(new RealtimeBridge.TickSender(this.SendTick), new object[]
				{
					tick
				});
			}
			else
			{
				// This repeats the filter in OnNewTick because DDE quotes also arrive here. Their
				// status " " always passes it.
				bool flag = tick.Status != "H" && tick.Type != HTTPClient.TickType.Ultimo;
				if (flag)
				{
					HyperServer.MSAREALTIMEDATA msarealtimedata = default(HyperServer.MSAREALTIMEDATA);
					msarealtimedata.DT = HyperServer.ConvertDateTimeForRealtime(tick.Timestamp);
					msarealtimedata.Last = Convert.ToDouble(tick.Last);
					// Trade volume is scaled from the uint trade quantity, and total volume from
					// the converted TotalVolume, each with its own financial figure.
					msarealtimedata.TradeVolume = RealtimeBridge.ComputeVolume(tick.Stock, tick.TradeVolume, Convert.ToDecimal(tick.TradeFinancialVolume));
					msarealtimedata.PreviousClose = Convert.ToDouble(tick.PreviousClose);
					msarealtimedata.Open = Convert.ToDouble(tick.Open);
					msarealtimedata.High = Convert.ToDouble(tick.High);
					msarealtimedata.Low = Convert.ToDouble(tick.Low);
					msarealtimedata.TotalVolume = RealtimeBridge.ComputeVolume(tick.Stock, Convert.ToInt64(tick.TotalVolume), Convert.ToDecimal(tick.TotalFinancialVolume));
					HyperServer.HandleTick(tick.Stock, ref msarealtimedata);
				}
				this.AdviseTick(tick);
			}
		}

		private void AdviseTick(HTTPClient.Tick tick)
		{
			bool flag = this.Advisor != null;
			if (flag)
			{
				this.Advisor.Advise(tick);
			}
		}

		private void OnHistoryNeeded(string symbol, HistoryNeededEvent eventType)
		{
			this.RaiseChartUpdate(symbol, eventType);
		}

		/// <summary>
		/// Turns a DDE quote into a tick with only the last price, timestamp and volume set. Any
		/// conversion or send failure is logged, not thrown.
		/// </summary>
		private void OnDdeQuote(string symbol, double last, long volume, string timestamp)
		{
			try
			{
				HTTPClient.Tick tick = new HTTPClient.Tick();
				tick.Stock = symbol;
				tick.Last = Convert.ToSingle(last);
				tick.Timestamp = Convert.ToDateTime(timestamp);
				try
				{
					// A volume outside the uint range (negative or too large) is sent as 0 instead
					// of dropping the quote.
					tick.TradeVolume = Convert.ToUInt32(volume);
				}
				catch
				{
					tick.TradeVolume = 0U;
				}
				// The status is a single space, so it is neither "H", "L", "A" nor "1".
				tick.Status = " ";
				this.SendTick(tick);
			}
			catch
			{
				StatusManager.Instance.RegisterLine(Grupo.Critical, Modulo.MetaStockAdvisor, "Erro ao enviar Tick (" + symbol + ") ao MetaStock...");
			}
		}

		public void OpenConfiguration()
		{
			try
			{
				StatusManager.Instance.RegisterLine(Grupo.Warning, Modulo.MetaStockAdvisor, "Abrindo configuração...");
				bool flag = LoginState2.GetInstance().GetAutoLogin();
				if (flag)
				{
					FormConfig.Execute();
				}
				else
				{
					this.DdeClient.ShowSetup();
				}
			}
			catch
			{
				StatusManager.Instance.RegisterLine(Grupo.Critical, Modulo.MetaStockAdvisor, "Erro ao abrir Configurações");
			}
		}

		public void RestartDde()
		{
			StatusManager.Instance.RegisterLine(Grupo.Warning, Modulo.MetaStockAdvisor, "Reiniciando serviço de DDE...");
			this.DdeClient.RestartListening();
		}

		/// <summary>
		/// Looks up the symbol's row and scales both volumes for it. An unknown symbol gives a null
		/// row, so the volume is left unscaled.
		/// </summary>
		public static uint ComputeVolume(string symbol, long quantity, decimal financialVolume)
		{
			SimbolosRow ativo = SymbolStore.Simbolos.FindByAtivo(symbol);
			return RealtimeBridge.ScaleVolume(ativo, quantity, financialVolume);
		}

		/// <summary>
		/// Chooses and scales one volume. Index markets (Mercado containing "NDICE") and rows
		/// flagged PorMil are divided by 1000. The financial volume is returned only for index rows
		/// when the configured index volume type is "VFT". For example, quantity 2,500,000 on a
		/// PorMil row gives 2500. Financial 1,234,567.89 on a "VFT" index gives 1235, because
		/// Convert.ToUInt32 rounds a decimal.
		/// </summary>
		public static uint ScaleVolume(SimbolosRow row, long quantity, decimal financialVolume)
		{
			bool flag = row != null && row.Mercado.ToUpper().Contains("NDICE");
			bool flag2 = flag && Configuracoes.LoadIndexVolumeType().Equals("VFT", StringComparison.CurrentCultureIgnoreCase);
			bool flag3 = flag || (row != null && !row.IsPorMilNull() && row.PorMil);
			int num = flag3 ? 1000 : 1;
			uint num2 = 0U;
			uint num3 = 0U;
			// A negative value or one above uint.MaxValue throws, and the empty catch leaves that
			// volume at 0 rather than failing the tick.
			try
			{
				num3 = Convert.ToUInt32(Convert.ToInt64(quantity) / num);
			}
			catch
			{
			}
			try
			{
				num2 = Convert.ToUInt32(financialVolume / num);
			}
			catch
			{
			}
			bool flag6 = flag2;
			uint result;
			if (flag6)
			{
				result = num2;
			}
			else
			{
				result = num3;
			}
			return result;
		}

		/// <summary>
		/// Resumes feeding a symbol from its last stored tick. The quantity is carried over only if
		/// that tick is from today; otherwise the count restarts at 0. If DDE does not exist yet,
		/// the symbol waits in pendingSymbols until InitializeDde.
		/// </summary>
		public void ResumeSymbol(string symbol, DateTime lastTime, long quantity)
		{
			try
			{
				long u = 0L;
				// Only the date part is compared with DateTime.Today.
				DateTime dateTime = new DateTime(lastTime.Year, lastTime.Month, lastTime.Day);
				bool flag = dateTime == DateTime.Today;
				if (flag)
				{
					u = quantity;
				}
				TickRegistry.RecordTick(symbol, u, lastTime);
				this.Feeder.ResumeFeed(symbol, u);
				bool flag2 = this.DdeClient != null;
				if (flag2)
				{
					this.DdeClient.Subscribe(symbol);
				}
				else
				{
					this.pendingSymbols.Add(symbol);
				}
			}
			catch (Exception ex)
			{
				StatusManager.Instance.RegisterLine(Grupo.Warning, Modulo.MetaStockAdvisor, ex.Message);
			}
		}

		private void StartSymbol(string symbol, bool force)
		{
			bool flag = this.Feeder.ForceStartTick(symbol);
			if (flag)
			{
				StatusManager.Instance.RegisterLine(Grupo.Warning, Modulo.MetaStockAdvisor, "Registrando " + symbol + " no realtime...");
			}
			else
			{
				StatusManager.Instance.RegisterLine(Grupo.Warning, Modulo.MetaStockAdvisor, "Registrando " + symbol + " com delay...");
			}
			bool flag2 = this.DdeClient != null;
			if (flag2)
			{
				this.DdeClient.Subscribe(symbol);
			}
			else
			{
				this.pendingSymbols.Add(symbol);
			}
		}

		private void StopSymbol(string symbol, bool force)
		{
			this.Feeder.PauseFeed(symbol);
			bool flag = this.DdeClient != null;
			if (flag)
			{
				this.DdeClient.Unsubscribe(symbol);
			}
		}

		private void ConfigureDefaultPeriodicity()
		{
			try
			{
				StatusManager.Instance.RegisterLine(Grupo.Warning, Modulo.MetaStockAdvisor, "Configurando Periodicidade default...");
				RegistryKey registryKey = Registry.CurrentUser.OpenSubKey("Software\\Equis");
				bool flag = registryKey != null;
				if (flag)
				{
					string[] subKeyNames = registryKey.GetSubKeyNames();
					foreach (string text in subKeyNames)
					{
						bool flag2 = text.StartsWith("MetaStock Pro", StringComparison.CurrentCultureIgnoreCase);
						if (flag2)
						{
							RegistryKey registryKey2 = Registry.CurrentUser.CreateSubKey("Software\\Equis\\" + text + "\\OpenFileData");
							bool flag3 = registryKey2 != null;
							if (flag3)
							{
								registryKey2.SetValue("Interval", 1);
								registryKey2.SetValue("Periodicity", 73);
								registryKey2.Close();
							}
						}
					}
					registryKey.Close();
				}
			}
			catch
			{
				StatusManager.Instance.RegisterLine(Grupo.Critical, Modulo.MetaStockAdvisor, "Erro ao configurar Periodicidade default");
			}
		}

		private void ConfigureCache()
		{
			try
			{
				StatusManager.Instance.RegisterLine(Grupo.Warning, Modulo.MetaStockAdvisor, "Configurando Cache do MetaStock...");
				// Makes sure a "DAL 9.0" key exists, so the loop below always finds at least one
				// DAL key to set.
				Registry.CurrentUser.CreateSubKey("Software\\Equis\\DAL 9.0").Close();
				RegistryKey registryKey = Registry.CurrentUser.OpenSubKey("Software\\Equis");
				bool flag = registryKey != null;
				if (flag)
				{
					string[] subKeyNames = registryKey.GetSubKeyNames();
					foreach (string text in subKeyNames)
					{
						bool flag2 = text.StartsWith("DAL", StringComparison.CurrentCultureIgnoreCase);
						if (flag2)
						{
							RegistryKey registryKey2 = Registry.CurrentUser.CreateSubKey("Software\\Equis\\" + text + "\\eSignal");
							bool flag3 = registryKey2 != null;
							if (flag3)
							{
								// Setting the cache entries to 0 is applied to every DAL* version
								// present.
								registryKey2.SetValue("Max Cache Entries", 0);
								registryKey2.Close();
							}
						}
					}
					registryKey.Close();
				}
			}
			catch
			{
				StatusManager.Instance.RegisterLine(Grupo.Critical, Modulo.MetaStockAdvisor, "Erro ao configurar Cache do MetaStock");
			}
		}

		private void ConfigureRealtime()
		{
			try
			{
				StatusManager.Instance.RegisterLine(Grupo.Warning, Modulo.MetaStockAdvisor, "Configurando RealTime Data...");
				RegistryKey registryKey = Registry.CurrentUser.OpenSubKey("Software\\Equis");
				bool flag = registryKey != null;
				if (flag)
				{
					string[] subKeyNames = registryKey.GetSubKeyNames();
					foreach (string text in subKeyNames)
					{
						bool flag2 = text.StartsWith("Realtime Server", StringComparison.CurrentCultureIgnoreCase);
						if (flag2)
						{
							RegistryKey registryKey2 = Registry.CurrentUser.CreateSubKey("Software\\Equis\\" + text);
							bool flag3 = registryKey2 != null;
							if (flag3)
							{
								registryKey2.SetValue("OverrideVendorTime", 0);
								registryKey2.SetValue("RealtimeIntervalLagMinutes", 30);
								registryKey2.SetValue("OffsetVendorHours", 0);
								registryKey2.SetValue("OffsetVendorTimeFlag", 0);
								registryKey2.SetValue("ResponseTimeout", 120);
								registryKey2.Close();
							}
						}
					}
					registryKey.Close();
				}
			}
			catch
			{
				StatusManager.Instance.RegisterLine(Grupo.Critical, Modulo.MetaStockAdvisor, "Erro ao configurar Realtime no MetaStock");
			}
		}

		/// <summary>
		/// Collects the DownLoader path of each MetaStock* key, with a trailing backslash so file
		/// names can be appended. Keys without the value are skipped, and registry errors give a
		/// partial or empty list.
		/// </summary>
		private List<string> GetDownloaderFolders()
		{
			List<string> list = new List<string>();
			try
			{
				RegistryKey registryKey = Registry.CurrentUser.OpenSubKey("Software\\Equis");
				bool flag = registryKey != null;
				if (flag)
				{
					string[] subKeyNames = registryKey.GetSubKeyNames();
					foreach (string text in subKeyNames)
					{
						bool flag2 = text.StartsWith("MetaStock", StringComparison.CurrentCultureIgnoreCase);
						if (flag2)
						{
							RegistryKey registryKey2 = Registry.CurrentUser.OpenSubKey("Software\\Equis\\" + text + "\\File Paths");
							bool flag3 = registryKey2 != null;
							if (flag3)
							{
								object value = registryKey2.GetValue("DownLoader");
								bool flag4 = value != null;
								if (flag4)
								{
									list.Add(value.ToString() + "\\");
								}
								registryKey2.Close();
							}
						}
					}
					registryKey.Close();
				}
			}
			catch
			{
				StatusManager.Instance.RegisterLine(Grupo.Critical, Modulo.MetaStockAdvisor, "Erro ao obter parâmetros de configuração do MetaStock.");
			}
			return list;
		}

		/// <summary>
		/// Removes the DDE symbol file and all earlier Quotehouse symbol files before writing one
		/// file per group, so groups that are gone leave no file behind. Groups with no symbols get
		/// no file.
		/// </summary>
		private void WriteSymbolFiles(SymbolStore store)
		{
			List<string> list = this.GetDownloaderFolders();
			List<string> list2 = store.GetGroups();
			foreach (string path in list)
			{
				if (!Directory.Exists(path))
				{
					continue;
				}
				File.Delete(path + string.Format(SymbolFileFormat, "DDE"));
				List<string> list3 = new List<string>(Directory.GetFiles(path, string.Format(SymbolFileFormat, "*")));
				foreach (string path2 in list3)
				{
					File.Delete(path2);
				}
			}
			foreach (string text in list2)
			{
				SimbolosRow[] array = store.GetSymbols(text);
				StringWriter stringWriter = new StringWriter();
				foreach (SimbolosRow simbolosRow in array)
				{
					// Each line is "Name (Symbol),Symbol,Exchange,,0000,0000".
					stringWriter.WriteLine(simbolosRow.Nome.Trim() + " (" + simbolosRow.Ativo.Trim() + ")," + simbolosRow.Ativo.Trim() + "," + simbolosRow.Bolsa.Trim() + ",,0000,0000");
				}
				string text2 = stringWriter.ToString();
				bool flag = text2 != null && text2 != "";
				if (flag)
				{
					foreach (string text3 in list)
					{
						bool flag2 = Directory.Exists(text3);
						if (flag2)
						{
							File.WriteAllText(text3 + string.Format(SymbolFileFormat, text.Trim()), text2);
						}
					}
				}
			}
		}

		/// <summary>
		/// Keeps only the first 4 bytes of the database, then rewrites it as 12 bytes: those 4
		/// bytes followed by 8 zero bytes. The first version is kept as .old; if a .old file
		/// already exists, the current file is just deleted. Returns false on any IO error.
		/// </summary>
		private bool ResetSymbolDatabase(string fileName)
		{
			bool result;
			try
			{
				FileStream fileStream = new FileStream(fileName, FileMode.Open, FileAccess.Read);
				byte[] array = new byte[12];
				fileStream.Read(array, 0, 4);
				fileStream.Close();
				string text = Path.ChangeExtension(fileName, "old");
				bool flag = !File.Exists(text);
				if (flag)
				{
					File.Move(fileName, text);
				}
				else
				{
					File.Delete(fileName);
				}
				FileStream fileStream2 = new FileStream(fileName, FileMode.OpenOrCreate, FileAccess.Write);
				fileStream2.Write(array, 0, array.Length);
				fileStream2.Close();
				result = true;
			}
			catch
			{
				result = false;
			}
			return result;
		}

		/// <summary>
		/// Replaces the sectors file with an empty sectors document, keeping the first version as
		/// .old in the same way.
		/// </summary>
		private bool ResetSectorsFile(string fileName)
		{
			bool result;
			try
			{
				string text = Path.ChangeExtension(fileName, "old");
				bool flag = !File.Exists(text);
				if (flag)
				{
					File.Move(fileName, text);
				}
				else
				{
					File.Delete(fileName);
				}
				File.WriteAllText(fileName, "<?xml version=\"1.0\"?><sectors></sectors>");
				result = true;
			}
			catch
			{
				result = false;
			}
			return result;
		}

		/// <summary>
		/// Directory.GetFiles throws if a folder no longer exists. The constructor catches that, so
		/// registry setup has already happened.
		/// </summary>
		private void ResetSymbolFiles(List<string> folders)
		{
			foreach (string path in folders)
			{
				string[] files = Directory.GetFiles(path, "SymbolDatabase*.dta");
				foreach (string databaseFile in files)
				{
					this.ResetSymbolDatabase(databaseFile);
				}
				string[] files2 = Directory.GetFiles(path, "SectorsAndIndustries*.xml");
				foreach (string sectorsFile in files2)
				{
					this.ResetSectorsFile(sectorsFile);
				}
			}
		}

		/// <summary>
		/// Detaches the data server's tick handlers, stops the feeder, then disposes DDE. Feeder
		/// event handlers are not detached.
		/// </summary>
		public void Dispose()
		{
			HyperServer.OnRequestTicks -= this.ForceStartTick;
			HyperServer.OnCancelTicks -= this.ForceStopTick;
			bool flag = this.Feeder != null;
			if (flag)
			{
				this.Feeder.StopAll();
			}
			bool flag2 = this.DdeClient != null;
			if (flag2)
			{
				this.DdeClient.Dispose();
			}
			this.DdeClient = null;
		}

		private const string SymbolFileFormat = "Quotehouse - {0}.sym";

		private const string SymbolLineSuffix = ",0000,0000";

		private ISynchronizeInvoke synchronizer;

		private List<string> pendingSymbols = new List<string>();

		public VellanexFeeder Feeder;

		public DdeFeedClient DdeClient;

		public DDEAdvisor Advisor;

		private Dictionary<string, DateTime> auctionDates = new Dictionary<string, DateTime>();

		public event EventHandler StatusChanged;

		public event NeedChartUpdate ChartUpdateRequested;

		private delegate void TickSender(HTTPClient.Tick t);
	}
}
