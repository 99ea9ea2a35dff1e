/*
 * Wraps a Feeder that listens to DDE quotes and republishes quotes for subscribed symbols through
 * the QuoteReceived event. The constructor builds the feeder from a SymbolStore's symbol list,
 * wires its events and starts listening at once, so quotes can arrive before any Subscribe call.
 * Status, connection-error and disconnection events are only written to StatusManager as log
 * lines. A quote passes through only while IsEnabled is true and its item is in the subscription
 * list that Subscribe and Unsubscribe edit.
 */
using System;
using System.Collections.Generic;
using Vellanex.EvleLin.DDE;
using Vellanex.EvleLin.Log;

namespace DdeFeed
{
    internal class DdeFeedClient : IDisposable
    {
        #region Eventos

        public delegate void QuoteHandler(string Simbolo, double Ultimo, long Volume, string Hora);
        public event QuoteHandler QuoteReceived;
        protected virtual void RaiseOnQuote(string Simbolo, double Ultimo, long Volume, string Hora)
        {
            if (QuoteReceived != null)
                QuoteReceived(Simbolo, Ultimo, Volume, Hora);
        }
        #endregion

        #region Propriedades

        /// <summary>
        /// Starts false, so Feeder_OnQuote drops every quote until a caller sets it to true.
        /// </summary>
        public bool IsEnabled = false;

        #endregion

        #region membros privados
        private Feeder feeder;
        private List<string> symbols = new List<string>();
        #endregion

        #region construtores/destrutores públicos

        public DdeFeedClient(SymbolCatalog.SymbolStore symbolStore, System.ComponentModel.ISynchronizeInvoke Sincronizador, bool JaPossuiConfiguracao)
        {
            Start(symbolStore, Sincronizador, JaPossuiConfiguracao);
        }
        #endregion

        #region métodos públicos

        public void Subscribe(string Ativo)
        {
            // A duplicate is ignored, and so is any symbol found in the feeder's forbidden list.
            // Array.BinarySearch gives a reliable answer only when that array is sorted in default
            // string order.
            if (!symbols.Contains(Ativo) && (Array.BinarySearch<string>(feeder.GetSimbolosProibidos(), Ativo) < 0))
                symbols.Add(Ativo);
        }

        public void Unsubscribe(string Ativo)
        {
            if (symbols.Contains(Ativo))
                symbols.Remove(Ativo);
        }

        public DDEConfig GetConfig()
        {
            return feeder.GetConfig();
        }

        public void ShowSetup()
        {
            feeder.ShowSetup();
        }

        /// <summary>
        /// Stops every listener and listens again, here without the ISynchronizeInvoke that Start
        /// passed in.
        /// </summary>
        public void RestartListening()
        {
            feeder.StopAllListen();
            feeder.Listen();
        }
        #endregion

        #region ctors / dtors

        private void Start(SymbolCatalog.SymbolStore symbolStore, System.ComponentModel.ISynchronizeInvoke Sincronizador, bool JaPossuiConfiguracao)
        {
            string BaseDirectory = AppDomain.CurrentDomain.BaseDirectory;
            string[] Simbolos;
            // Without existing configuration or a store, the feeder starts with an empty symbol
            // array.
            if (JaPossuiConfiguracao && (symbolStore != null))
            {
                Vellanex.EvleLin.WSDataSet.SimbolosRow[] rows = symbolStore.johlqUmRmv();
                Simbolos = new string[rows.Length];
                for (int i = 0; i < rows.Length; i++)
                {
                    Simbolos[i] = rows[i].Ativo;
                }
            }
            else
            {
                Simbolos = new string[0];
            }

            // Handlers are attached before Listen, so events raised once listening starts reach
            // them.
            feeder = new Feeder(BaseDirectory, Simbolos);
            feeder.OnDisconnected += new DDEDisconnectedDelegate(Feeder_OnDisconnected);
            feeder.OnQuote += new DDEQuoteDelegate(Feeder_OnQuote);
            feeder.OnConnectionError += new DDEConnectionErrorDelegate(Feeder_OnConnectionError);
            feeder.OnStatusChange += new DDEStatusConnection(Feeder_OnStatusChange);
            feeder.OnSimboloProibido += new DDEStatusConnection(Feeder_OnSimboloProibido);
            feeder.Listen(Sincronizador);
        }
        private void Feeder_OnSimboloProibido(string simbolo)
        {
            StatusManager.Instance.RegisterLine(Grupo.Warning, Modulo.DDEManager, "Símbolo fornecido pelo Vellanex. Remova-o da lista de DDE (" + simbolo + ")");
        }
        private void Feeder_OnStatusChange(string status)
        {
            StatusManager.Instance.RegisterLine(Grupo.Warning, Modulo.DDEManager, status);
        }
        private void Feeder_OnConnectionError(DDEUri uri, DDEField item, Exception e, ref bool Handled)
        {
            StatusManager.Instance.RegisterLine(Grupo.Warning, Modulo.DDEManager, "Não foi possível conectar ao DDE (Serviço = " + uri.Service + " , Tópico = " + uri.Topic + " , Item = " + uri.Item + ")");
            // After logging, Handled is left false, so the feeder is told this handler did not
            // handle the error.
            Handled = false;
        }
        private void Feeder_OnDisconnected(DDEUri uri, EventArgs args)
        {
            StatusManager.Instance.RegisterLine(Grupo.Error, Modulo.DDEManager, "DDE Desconectado (Serviço = " + uri.Service + " , Tópico = " + uri.Topic + " , Item = " + uri.Item + ")");
        }
        private void Feeder_OnQuote(string Item, double Valor, DateTime Carimbo, long NumLances)
        {
            if (IsEnabled && symbols.Contains(Item))
            {
                // A zero trade count is reported as 1, so subscribers never receive a volume of 0.
                if (NumLances == 0)
                    NumLances = 1;
                // The timestamp goes out as text in the current culture's default DateTime format.
                this.RaiseOnQuote(Item, Valor, NumLances, Carimbo.ToString());
            }
        }

        #endregion

        #region funções IDisposable

        /// <summary>
        /// Disposes the feeder and drops the subscription list. The instance must not be used
        /// afterwards, because feeder and symbols are then null.
        /// </summary>
        public void Dispose()
        {
            feeder.Dispose();
            feeder = null;
            symbols.Clear();
            symbols = null;
        }

        #endregion
    }
}
