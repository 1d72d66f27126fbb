// Stand-in for the host platform's symbol and quote services (assembly Predefine): in memory,
// given their data by the host.
namespace Puzzle.Predefine.Domains
{
    /// <summary>
    ///     A tradable contract.
    /// </summary>
    public class SymbolInfoBase
    {
        public string Symbol { get; set; }

        public string Name { get; set; }

        public decimal TickSize { get; set; }

        /// <summary>
        ///     The margin one lot takes.
        /// </summary>
        public decimal Margin { get; set; }
    }
}

namespace Puzzle.Predefine.Domains.Services
{
    using System;
    using System.Collections.Generic;

    public class SymbolInfoService
    {
        private readonly Dictionary<string, SymbolInfoBase> symbols = new Dictionary<string, SymbolInfoBase>();

        private readonly Dictionary<string, string> hotContracts = new Dictionary<string, string>();

        /// <summary>
        ///     Raised when the symbol list is loaded again.
        /// </summary>
        public event Action SymbolsLoaded;

        public IEnumerable<SymbolInfoBase> Symbols => this.symbols.Values;

        /// <param name="symbols">The contracts.</param>
        /// <param name="hotContracts">Each HOT alias (a code whose last segment is HOT) and the contract code it stands for now.</param>
        public void LoadSymbols(IEnumerable<SymbolInfoBase> symbols, IDictionary<string, string> hotContracts)
        {
            this.symbols.Clear();
            this.hotContracts.Clear();
            foreach (var symbol in symbols)
            {
                this.symbols[symbol.Symbol] = symbol;
            }

            foreach (var pair in hotContracts)
            {
                this.hotContracts[pair.Key] = pair.Value;
            }

            this.SymbolsLoaded?.Invoke();
        }

        /// <summary>
        ///     The contract of a code; a HOT alias gives the contract it stands for; null when unknown.
        /// </summary>
        public SymbolInfoBase GetSymbolInfo(string code)
        {
            if (string.IsNullOrEmpty(code))
            {
                return null;
            }

            string contract;
            if (this.hotContracts.TryGetValue(code, out contract))
            {
                code = contract;
            }

            SymbolInfoBase symbolInfo;
            return this.symbols.TryGetValue(code, out symbolInfo) ? symbolInfo : null;
        }
    }

    public class Quote
    {
        public string Symbol { get; set; }

        public decimal Bid { get; set; }

        public decimal Last { get; set; }

        public decimal Ask { get; set; }
    }

    public class QuoteService
    {
        private readonly Dictionary<string, Quote> quotes = new Dictionary<string, Quote>();

        /// <summary>
        ///     Raised when a code's quote changes.
        /// </summary>
        public event Action<Quote> QuoteUpdated;

        public void SetQuote(Quote quote)
        {
            this.quotes[quote.Symbol] = quote;
            this.QuoteUpdated?.Invoke(quote);
        }

        /// <summary>
        ///     The latest quote of a code, null when there is none.
        /// </summary>
        public Quote GetQuote(string symbol)
        {
            Quote quote;
            return symbol != null && this.quotes.TryGetValue(symbol, out quote) ? quote : null;
        }
    }
}
