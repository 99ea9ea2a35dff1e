/*
 * Merges quotes from an HTTP feeder and a DDE client into a local realtime data server, and
 * prepares a charting program's registry settings and symbol files. The constructor builds the DDE
 * client when the auto-login flag is clear, then the feeder and the data server. It then rewrites
 * registry values and resets the symbol databases in each downloader folder. Feeder ticks arrive
 * through OnNewTick, are filtered against TickRegistry and session settings, and pass through
 * SendTick, which marshals onto the synchronizer's thread before handing them to HyperServer and
 * the advisor. The data server asks for symbols through ForceStartTick and ForceStopTick, and
 * symbols requested before a DDE client exists wait in pendingSymbols until InitializeDde
 * subscribes them.
 */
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
		/// <summary>
		/// Logs a critical line and raises StatusChanged with empty args; OnFeederStatusChange
		/// calls it only for the denied status.
		/// </summary>
		private void OnInvalidCredentials()
		{
			StatusManager.Instance.RegisterLine(Grupo.Critical, Modulo.MetaStockAdvisor, "Credencial inválida...");
			if (this.StatusChanged != null)
			{
				this.StatusChanged(this, new EventArgs());
			}
		}

		/// <summary>
		/// Called both for feeder history requests and for the first auction tick of a symbol on a
		/// given date.
		/// </summary>
		private void RaiseChartUpdate(string symbol, HistoryNeededEvent eventType)
		{
			if (this.ChartUpdateRequested != null)
			{
				this.ChartUpdateRequested(symbol, eventType);
			}
		}

		/// <summary>
		/// Builds the symbol store, attaches OnDdeQuote, and then writes that store's symbol files
		/// into every downloader folder; callers enable the client afterwards.
		/// </summary>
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
		/// Re-applies the current auto-login flag. When it is clear, the DDE client is created if
		/// needed, every queued symbol is subscribed and DDE is enabled; when it is set, an
		/// existing client is only disabled. EnsureFeeder runs first, so an existing feeder's
		/// realtime connection is restarted when the flag is clear.
		/// </summary>
		public void InitializeDde(ISynchronizeInvoke synchronizer)
		{
			this.EnsureFeeder();
			if (!LoginState2.GetInstance().GetAutoLogin())
			{
				if (this.DdeClient == null)
				{
					this.CreateDdeClient(synchronizer);
				}
				// pendingSymbols keeps its entries after this loop, so each later call subscribes
				// the same queued symbols again.
				foreach (string stock in this.pendingSymbols)
				{
					this.DdeClient.Subscribe(stock);
				}
				StatusManager.Instance.RegisterLine(Grupo.Warning, Modulo.MetaStockAdvisor, "Ativando DDE...");
				this.DdeClient.IsEnabled = true;
			}
			else
			{
				if (this.DdeClient != null)
				{
					StatusManager.Instance.RegisterLine(Grupo.Warning, Modulo.MetaStockAdvisor, "Desativando DDE...");
					this.DdeClient.IsEnabled = false;
				}
			}
			StatusManager.Instance.RegisterLine(Grupo.Warning, Modulo.MetaStockAdvisor, "Inicialização completada!");
		}

		/// <summary>
		/// The order matters: DDE is created and enabled first, and only when auto-login is off,
		/// then the feeder, then the data server. If the server does not report started, the user
		/// is asked to run elevated and Application.Exit is called. An exception anywhere in the
		/// try block skips the remaining steps and logs one critical line.
		/// </summary>
		public RealtimeBridge(ISynchronizeInvoke synchronizer)
		{
			this.synchronizer = synchronizer;
			if (!LoginState2.GetInstance().GetAutoLogin())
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
				if (HyperServer.Started())
				{
					// Registration and the two tick-request handlers are attached only after a
					// successful start; Dispose detaches the handlers.
					BridgeRegistry.Register(this);
					HyperServer.OnRequestTicks += this.ForceStartTick;
					HyperServer.OnCancelTicks += this.ForceStopTick;
				}
				else
				{
					StatusManager.Instance.RegisterLine(Grupo.Critical, Modulo.MetaStockAdvisor, "Falha na inicialização do Serviço de provedor de dados.");
					MessageBox.Show("Por favor, abra o EvleLin como administrador ( Direitos elevados )");
					Application.Exit();
				}
				this.ConfigureCache();
				this.ConfigureRealtime();
				this.ConfigureDefaultPeriodicity();
				// ResetSymbolFiles has no catch, so a listed folder that does not exist throws
				// into the catch below and skips the completion log.
				List<string> folders = this.GetDownloaderFolders();
				this.ResetSymbolFiles(folders);
				StatusManager.Instance.RegisterLine(Grupo.Warning, Modulo.MetaStockAdvisor, "Inicialização completada!");
			}
			catch
			{
				StatusManager.Instance.RegisterLine(Grupo.Critical, Modulo.MetaStockAdvisor, "Erro ao iniciar Comunicação com MetaStock...");
			}
		}

		/// <summary>
		/// The data server calls this when it requests ticks for a symbol. It logs the request with
		/// the time of day, then starts the feed and the DDE subscription.
		/// </summary>
		public void ForceStartTick(string symbol)
		{
			StatusManager.Instance.RegisterInternalLog(symbol, "FORCE START TICK " + symbol + "  às " + DateTime.Now.TimeOfDay.ToString());
			this.StartSymbol(symbol, true);
		}

		/// <summary>
		/// Stops the feed and the DDE subscription only when the advisor is not tracking the
		/// symbol, so symbols still watched through the advisor keep receiving ticks.
		/// </summary>
		public void ForceStopTick(string symbol)
		{
			if (!this.Advisor.Symbols.Contains(symbol))
			{
				StatusManager.Instance.RegisterInternalLog(symbol, "FORCE STOP TICK " + symbol + "  às " + DateTime.Now.TimeOfDay.ToString());
				this.StopSymbol(symbol, true);
			}
		}

		/// <summary>
		/// The environment variable, when set and non-empty, replaces the built-in default address.
		/// </summary>
		public static string GetRealtimeUrl()
		{
			string result = "http://delivery.example";
			string environmentVariable = Environment.GetEnvironmentVariable("TZMSREALTIMEURL");
			if (!string.IsNullOrEmpty(environmentVariable))
			{
				result = environmentVariable;
			}
			return result;
		}

		/// <summary>
		/// Creates the feeder once, wires its three events and sets it online only when auto-login
		/// is off. Later calls reuse the feeder and only restart the HTTP realtime connection,
		/// again only when auto-login is off.
		/// </summary>
		private void EnsureFeeder()
		{
			if (this.Feeder == null)
			{
				this.Feeder = new VellanexFeeder();
				this.Feeder.OnStatusChange += this.OnFeederStatusChange;
				this.Feeder.OnHistoryNeeded += this.OnHistoryNeeded;
				this.Feeder.OnNewTick += this.OnNewTick;
				this.Feeder.Online = !LoginState2.GetInstance().GetAutoLogin();
			}
			else
			{
				if (!LoginState2.GetInstance().GetAutoLogin())
				{
					HTTPClient.StartRealtime();
				}
			}
		}

		/// <summary>
		/// Maps the connection status onto the remember-password flag: ok clears it, and notfound
		/// sets it and logs the server's message. Denied goes to OnInvalidCredentials, and any
		/// other status is ignored.
		/// </summary>
		private void OnFeederStatusChange(HTTPClient.RealtimeConnectionStatus status, HttpStatusCode statusCode, string message)
		{
			if (status == HTTPClient.RealtimeConnectionStatus.ok)
			{
				if (LoginState2.GetInstance().GetRememberPassword())
				{
					LoginState2.GetInstance().SetRememberPassword(false);
				}
			}
			else
			{
				if (status == HTTPClient.RealtimeConnectionStatus.notfound)
				{
					if (!LoginState2.GetInstance().GetRememberPassword())
					{
						LoginState2.GetInstance().SetRememberPassword(true);
					}
					StatusManager.Instance.RegisterLine(Grupo.Critical, Modulo.MetaStockAdvisor, message);
				}
				else
				{
					if (status == HTTPClient.RealtimeConnectionStatus.denied)
					{
						this.OnInvalidCredentials();
					}
				}
			}
		}

		/// <summary>
		/// Takes one tick off the feeder queue per event. Ticks with status H or type Ultimo go
		/// straight to the advisor and never reach the data server. All other ticks are processed
		/// only when auto-login is off and the feeder reports the stock as running; with auto-login
		/// on, they are only logged as discarded.
		/// </summary>
		private void OnNewTick()
		{
			HTTPClient.Tick tick = this.Feeder.SafeDequeue();
			if (tick.Status == "H" || tick.Type == HTTPClient.TickType.Ultimo)
			{
				this.AdviseTick(tick);
			}
			else
			{
				DateTime timestamp = tick.Timestamp;
				if (!LoginState2.GetInstance().GetAutoLogin())
				{
					if (this.Feeder.IsStockRunning(tick.Stock))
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
							DateTime.Now.TimeOfDay.ToString()
						}));
						// Ticks with status L are logged and never sent to the data server; they
						// can only trigger a chart update.
						if (tick.Status.Equals("L"))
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
								DateTime.Now.TimeOfDay.ToString()
							}));
							// auctionDates holds the last auction date per stock, so the update
							// fires once per stock per calendar date. Two L ticks on the same day
							// raise one update, and an L tick on the next day raises another.
							if (!this.auctionDates.ContainsKey(tick.Stock) || this.auctionDates[tick.Stock] != timestamp.Date)
							{
								this.RaiseChartUpdate(tick.Stock, HistoryNeededEvent.Auction);
							}
							if (!this.auctionDates.ContainsKey(tick.Stock))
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
							// A tick is sent only if TickRegistry returns Put and its session is
							// enabled. For example, a status A tick is dropped when after-market
							// use is off, even with Put, and a status 1 tick depends on the
							// after-hours setting in the same way. The check result is logged in
							// every case.
							bool useAfterMarket = Configuracoes.LoadUseAfterMarket();
							bool isAfterMarket = tick.Status.Equals("A");
							bool useAfterHours = Configuracoes.LoadUseAfterHours();
							bool isAfterHours = tick.Status.Equals("1");
							TickCheck check = TickRegistry.CheckTick(tick);
							if (check == TickCheck.Put && (useAfterMarket || !isAfterMarket) && (useAfterHours || !isAfterHours))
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
								DateTime.Now.TimeOfDay.ToString()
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
						DateTime.Now.TimeOfDay.ToString()
					}));
				}
			}
		}

		/// <summary>
		/// When called off the synchronizer's thread, SendTick re-enters itself through Invoke,
		/// which blocks until that call completes. On the right thread, a tick that is neither H
		/// nor Ultimo is converted into the server's realtime record, and every tick then reaches
		/// the advisor.
		/// </summary>
		private void SendTick(HTTPClient.Tick tick)
		{
			if (this.synchronizer.InvokeRequired)
			{
				this.synchronizer.Invoke(new RealtimeBridge.TickSender(this.SendTick), new object[]
				{
					tick
				});
			}
			else
			{
				if (tick.Status != "H" && tick.Type != HTTPClient.TickType.Ultimo)
				{
					HyperServer.MSAREALTIMEDATA msarealtimedata = default(HyperServer.MSAREALTIMEDATA);
					msarealtimedata.DT = HyperServer.ConvertDateTimeForRealtime(tick.Timestamp);
					msarealtimedata.Last = Convert.ToDouble(tick.Last);
					// Trade and total volumes go through ComputeVolume, which can return shares or
					// financial volume, divided by a thousand depending on the symbol.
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

		/// <summary>
		/// When Advisor is unset, ticks stop here.
		/// </summary>
		private void AdviseTick(HTTPClient.Tick tick)
		{
			if (this.Advisor != null)
			{
				this.Advisor.Advise(tick);
			}
		}

		private void OnHistoryNeeded(string symbol, HistoryNeededEvent eventType)
		{
			this.RaiseChartUpdate(symbol, eventType);
		}

		/// <summary>
		/// Builds a minimal tick from a DDE quote. The timestamp string is parsed with the current
		/// culture, a volume outside the uint range becomes zero, and the status is a single space.
		/// Any other conversion or send failure is caught and logged with the symbol.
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
					tick.TradeVolume = Convert.ToUInt32(volume);
				}
				catch
				{
					tick.TradeVolume = 0U;
				}
				tick.Status = " ";
				this.SendTick(tick);
			}
			catch
			{
				StatusManager.Instance.RegisterLine(Grupo.Critical, Modulo.MetaStockAdvisor, "Erro ao enviar Tick (" + symbol + ") ao MetaStock...");
			}
		}

		/// <summary>
		/// With auto-login set, the application's own configuration form opens; otherwise the DDE
		/// setup dialog opens through DdeClient. Any failure, including a missing client, is logged
		/// and not rethrown.
		/// </summary>
		public void OpenConfiguration()
		{
			try
			{
				StatusManager.Instance.RegisterLine(Grupo.Warning, Modulo.MetaStockAdvisor, "Abrindo configuração...");
				if (LoginState2.GetInstance().GetAutoLogin())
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
		/// Looks up the symbol in the shared symbol table; a missing row gives null, which
		/// ScaleVolume treats as plain share volume.
		/// </summary>
		public static uint ComputeVolume(string symbol, long quantity, decimal financialVolume)
		{
			SimbolosRow ativo = SymbolStore.Simbolos.FindByAtivo(symbol);
			return RealtimeBridge.ScaleVolume(ativo, quantity, financialVolume);
		}

		/// <summary>
		/// Divides by 1000 for index symbols (upper-cased market text containing NDICE) and for
		/// rows with PorMil set. Indexes return financial volume when the configured index volume
		/// type is VFT. For example, quantity 12,345,678 on a PorMil row gives 12,345 by integer
		/// division, while financial 12,345,678.9 gives 12,345.6789, which Convert rounds to
		/// 12,346. Values outside the uint range, negatives included, leave 0.
		/// </summary>
		public static uint ScaleVolume(SimbolosRow row, long quantity, decimal financialVolume)
		{
			bool isIndex = row != null && row.Mercado.ToUpper().Contains("NDICE");
			bool useFinancial = isIndex && Configuracoes.LoadIndexVolumeType().Equals("VFT", StringComparison.CurrentCultureIgnoreCase);
			bool porMil = isIndex || (row != null && !row.IsPorMilNull() && row.PorMil);
			int divideFactor = porMil ? 1000 : 1;
			uint financial = 0U;
			uint volume = 0U;
			try
			{
				volume = Convert.ToUInt32(quantity / divideFactor);
			}
			catch
			{
			}
			try
			{
				financial = Convert.ToUInt32(financialVolume / divideFactor);
			}
			catch
			{
			}
			return useFinancial ? financial : volume;
		}

		/// <summary>
		/// The quantity is kept as the last order number only when lastTime falls on today's date;
		/// otherwise 0 is used, so lastTime yesterday with quantity 5000 records order 0.
		/// TickRegistry is updated before the feeder resumes from that order. Any error is logged
		/// as a warning.
		/// </summary>
		public void ResumeSymbol(string symbol, DateTime lastTime, long quantity)
		{
			try
			{
				long lastOrder = 0L;
				DateTime lastDate = new DateTime(lastTime.Year, lastTime.Month, lastTime.Day);
				if (lastDate == DateTime.Today)
				{
					lastOrder = quantity;
				}
				TickRegistry.RecordTick(symbol, lastOrder, lastTime);
				this.Feeder.ResumeFeed(symbol, lastOrder);
				if (this.DdeClient != null)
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

		/// <summary>
		/// The feeder's return value only picks the log text, realtime or delayed. The DDE
		/// subscription happens either way, or the symbol is queued when no DDE client exists yet.
		/// </summary>
		private void StartSymbol(string symbol, bool force)
		{
			if (this.Feeder.ForceStartTick(symbol))
			{
				StatusManager.Instance.RegisterLine(Grupo.Warning, Modulo.MetaStockAdvisor, "Registrando " + symbol + " no realtime...");
			}
			else
			{
				StatusManager.Instance.RegisterLine(Grupo.Warning, Modulo.MetaStockAdvisor, "Registrando " + symbol + " com delay...");
			}
			if (this.DdeClient != null)
			{
				this.DdeClient.Subscribe(symbol);
			}
			else
			{
				this.pendingSymbols.Add(symbol);
			}
		}

		/// <summary>
		/// Unlike StartSymbol, this does nothing to pendingSymbols when no DDE client exists.
		/// </summary>
		private void StopSymbol(string symbol, bool force)
		{
			this.Feeder.PauseFeed(symbol);
			if (this.DdeClient != null)
			{
				this.DdeClient.Unsubscribe(symbol);
			}
		}

		/// <summary>
		/// For each subkey under the vendor key whose name starts with the prefix below, opens or
		/// creates OpenFileData and writes Interval and Periodicity as DWORDs. Nothing happens if
		/// the vendor key is absent.
		/// </summary>
		private void ConfigureDefaultPeriodicity()
		{
			try
			{
				StatusManager.Instance.RegisterLine(Grupo.Warning, Modulo.MetaStockAdvisor, "Configurando Periodicidade default...");
				RegistryKey registryKey = Registry.CurrentUser.OpenSubKey("Software\\Equis");
				if (registryKey != null)
				{
					string[] subKeyNames = registryKey.GetSubKeyNames();
					foreach (string keyName in subKeyNames)
					{
						if (keyName.StartsWith("MetaStock Pro", StringComparison.CurrentCultureIgnoreCase))
						{
							RegistryKey openFileDataKey = Registry.CurrentUser.CreateSubKey("Software\\Equis\\" + keyName + "\\OpenFileData");
							if (openFileDataKey != null)
							{
								openFileDataKey.SetValue("Interval", 1);
								openFileDataKey.SetValue("Periodicity", 73);
								openFileDataKey.Close();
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
				// Creating this key first guarantees that the loop below finds at least one
				// DAL-prefixed subkey, under which Max Cache Entries is then set to 0.
				Registry.CurrentUser.CreateSubKey("Software\\Equis\\DAL 9.0").Close();
				RegistryKey registryKey = Registry.CurrentUser.OpenSubKey("Software\\Equis");
				if (registryKey != null)
				{
					string[] subKeyNames = registryKey.GetSubKeyNames();
					foreach (string keyName in subKeyNames)
					{
						if (keyName.StartsWith("DAL", StringComparison.CurrentCultureIgnoreCase))
						{
							RegistryKey eSignalKey = Registry.CurrentUser.CreateSubKey("Software\\Equis\\" + keyName + "\\eSignal");
							if (eSignalKey != null)
							{
								eSignalKey.SetValue("Max Cache Entries", 0);
								eSignalKey.Close();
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

		/// <summary>
		/// Writes five fixed DWORD values into every subkey whose name starts with the prefix
		/// below, creating nothing when the vendor key is absent.
		/// </summary>
		private void ConfigureRealtime()
		{
			try
			{
				StatusManager.Instance.RegisterLine(Grupo.Warning, Modulo.MetaStockAdvisor, "Configurando RealTime Data...");
				RegistryKey registryKey = Registry.CurrentUser.OpenSubKey("Software\\Equis");
				if (registryKey != null)
				{
					string[] subKeyNames = registryKey.GetSubKeyNames();
					foreach (string keyName in subKeyNames)
					{
						if (keyName.StartsWith("Realtime Server", StringComparison.CurrentCultureIgnoreCase))
						{
							RegistryKey realtimeKey = Registry.CurrentUser.CreateSubKey("Software\\Equis\\" + keyName);
							if (realtimeKey != null)
							{
								realtimeKey.SetValue("OverrideVendorTime", 0);
								realtimeKey.SetValue("RealtimeIntervalLagMinutes", 30);
								realtimeKey.SetValue("OffsetVendorHours", 0);
								realtimeKey.SetValue("OffsetVendorTimeFlag", 0);
								realtimeKey.SetValue("ResponseTimeout", 120);
								realtimeKey.Close();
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
		/// Collects the DownLoader path from each matching subkey's File Paths key and adds a
		/// trailing backslash, so callers can append file names directly. Two subkeys pointing at
		/// the same folder yield duplicate entries. A registry error logs and returns whatever was
		/// already collected.
		/// </summary>
		private List<string> GetDownloaderFolders()
		{
			List<string> folders = new List<string>();
			try
			{
				RegistryKey registryKey = Registry.CurrentUser.OpenSubKey("Software\\Equis");
				if (registryKey != null)
				{
					string[] subKeyNames = registryKey.GetSubKeyNames();
					foreach (string keyName in subKeyNames)
					{
						if (keyName.StartsWith("MetaStock", StringComparison.CurrentCultureIgnoreCase))
						{
							RegistryKey filePathsKey = Registry.CurrentUser.OpenSubKey("Software\\Equis\\" + keyName + "\\File Paths");
							if (filePathsKey != null)
							{
								object value = filePathsKey.GetValue("DownLoader");
								if (value != null)
								{
									folders.Add(value.ToString() + "\\");
								}
								filePathsKey.Close();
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
			return folders;
		}

		/// <summary>
		/// Deletes old symbol files in every existing folder before writing any, then writes one
		/// file per group. Each line holds the trimmed name, code and exchange followed by the
		/// suffix, for example Name (CODE),CODE,EXCH,,0000,0000. A group with no symbols writes no
		/// file.
		/// </summary>
		private void WriteSymbolFiles(SymbolStore store)
		{
			List<string> folders = this.GetDownloaderFolders();
			List<string> groups = store.GetGroups();
			foreach (string folder in folders)
			{
				if (!Directory.Exists(folder))
				{
					continue;
				}
				File.Delete(folder + string.Format(SymbolFileFormat, "DDE"));
				List<string> oldFiles = new List<string>(Directory.GetFiles(folder, string.Format(SymbolFileFormat, "*")));
				foreach (string oldFile in oldFiles)
				{
					File.Delete(oldFile);
				}
			}
			foreach (string group in groups)
			{
				SimbolosRow[] symbols = store.GetSymbols(group);
				StringWriter stringWriter = new StringWriter();
				foreach (SimbolosRow simbolosRow in symbols)
				{
					stringWriter.WriteLine(simbolosRow.Nome.Trim() + " (" + simbolosRow.Ativo.Trim() + ")," + simbolosRow.Ativo.Trim() + "," + simbolosRow.Bolsa.Trim() + "," + SymbolLineSuffix);
				}
				string content = stringWriter.ToString();
				if (content != null && content != "")
				{
					foreach (string folder in folders)
					{
						if (Directory.Exists(folder))
						{
							File.WriteAllText(folder + string.Format(SymbolFileFormat, group.Trim()), content);
						}
					}
				}
			}
		}

		/// <summary>
		/// Reads the first four bytes of the file. The original is moved to .old on the first reset
		/// only; later resets delete it. A 12-byte file is then written: those four bytes followed
		/// by eight zeros. Any I/O failure returns false, which the caller does not check.
		/// </summary>
		private bool ResetSymbolDatabase(string fileName)
		{
			bool result;
			try
			{
				FileStream fileStream = new FileStream(fileName, FileMode.Open, FileAccess.Read);
				byte[] header = new byte[12];
				fileStream.Read(header, 0, 4);
				fileStream.Close();
				string oldFileName = Path.ChangeExtension(fileName, "old");
				if (!File.Exists(oldFileName))
				{
					File.Move(fileName, oldFileName);
				}
				else
				{
					File.Delete(fileName);
				}
				FileStream newFile = new FileStream(fileName, FileMode.OpenOrCreate, FileAccess.Write);
				newFile.Write(header, 0, header.Length);
				newFile.Close();
				result = true;
			}
			catch
			{
				result = false;
			}
			return result;
		}

		/// <summary>
		/// Uses the same .old handling as ResetSymbolDatabase, then replaces the file with an empty
		/// sectors XML document.
		/// </summary>
		private bool ResetSectorsFile(string fileName)
		{
			bool result;
			try
			{
				string oldFileName = Path.ChangeExtension(fileName, "old");
				if (!File.Exists(oldFileName))
				{
					File.Move(fileName, oldFileName);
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

		private void ResetSymbolFiles(List<string> folders)
		{
			foreach (string path in folders)
			{
				// Directory.GetFiles throws for a missing folder; the constructor's catch handles
				// it.
				string[] databaseFiles = Directory.GetFiles(path, "SymbolDatabase*.dta");
				foreach (string databaseFile in databaseFiles)
				{
					this.ResetSymbolDatabase(databaseFile);
				}
				string[] sectorsFiles = Directory.GetFiles(path, "SectorsAndIndustries*.xml");
				foreach (string sectorsFile in sectorsFiles)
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
			if (this.Feeder != null)
			{
				this.Feeder.StopAll();
			}
			if (this.DdeClient != null)
			{
				this.DdeClient.Dispose();
			}
			// With DdeClient null, later StartSymbol and ResumeSymbol calls queue symbols in
			// pendingSymbols instead of subscribing them.
			this.DdeClient = null;
		}

		private const string SymbolFileFormat = "Quotehouse - {0}.sym";

		private const string SymbolLineSuffix = ",0000,0000";

		/// <summary>
		/// SendTick marshals data server calls onto this object's thread; it is set once in the
		/// constructor.
		/// </summary>
		private ISynchronizeInvoke synchronizer;

		/// <summary>
		/// Symbols requested before a DDE client existed; InitializeDde subscribes them.
		/// </summary>
		private List<string> pendingSymbols = new List<string>();

		public VellanexFeeder Feeder;

		public DdeFeedClient DdeClient;

		public DDEAdvisor Advisor;

		/// <summary>
		/// Last auction date per stock; only OnNewTick reads and updates it.
		/// </summary>
		private Dictionary<string, DateTime> auctionDates = new Dictionary<string, DateTime>();

		public event EventHandler StatusChanged;

		public event NeedChartUpdate ChartUpdateRequested;

		/// <summary>
		/// The shape SendTick uses to re-invoke itself through the synchronizer.
		/// </summary>
		private delegate void TickSender(HTTPClient.Tick t);
	}
}
