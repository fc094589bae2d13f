using System;
using UnityEngine;

namespace Valbezo
{
    //
    // Container struct with data for the Offerwall.
    //
    public struct OfferData
    {
        private int amount;
        private string errorString;
        private IAdsOfferProvider provider;
        private string context;

        public OfferData(int inAmount, string inErrorString, IAdsOfferProvider inProvider, string inContext)
        {
            amount      = inAmount;
            errorString = inErrorString;
            provider    = inProvider;
            context     = inContext;
        }

        public int Amount           { get { return amount; } }

        public string ErrorString   { get { return errorString; } }     // String with the error if the Offerwall fails

        public IAdsOfferProvider Provider     { get { return provider; } }

        public string Context       { get { return context; } }         // Optional context data, for the advanced integration
    }
}
