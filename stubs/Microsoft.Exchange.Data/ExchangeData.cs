// Stand-in for Microsoft.Exchange.Data (Exchange's assembly, not served). Only the members that the
// Exchange provider (TalleRex.Providers.HostedSolution) calls: plain value holders for what the Exchange shell returns and takes.
using System;
using System.Collections.Generic;
using System.Net;

namespace Microsoft.Exchange.Data
{
    /// <summary>A list-valued Exchange property.</summary>
    [Serializable]
    public class MultiValuedProperty<T> : List<T>
    {
        public MultiValuedProperty()
        {
        }

        public MultiValuedProperty(IEnumerable<T> values) : base(values ?? new T[0])
        {
        }
    }

    /// <summary>An e-mail proxy address, "prefix:address"; without a prefix it is an SMTP address.</summary>
    [Serializable]
    public class ProxyAddress
    {
        public string Prefix { get; private set; }
        public string AddressString { get; private set; }
        public bool IsPrimaryAddress { get; private set; }

        public static ProxyAddress Parse(string proxyAddressString)
        {
            if (string.IsNullOrWhiteSpace(proxyAddressString))
                throw new ArgumentException("The proxy address is empty.", "proxyAddressString");
            var text = proxyAddressString.Trim();
            var colon = text.IndexOf(':');
            var prefix = colon > 0 ? text.Substring(0, colon) : "SMTP";
            var address = colon > 0 ? text.Substring(colon + 1) : text;
            if (address.Length == 0)
                throw new ArgumentException("The proxy address has no address part: " + proxyAddressString, "proxyAddressString");
            return new ProxyAddress
            {
                Prefix = prefix.ToUpperInvariant(),
                AddressString = address,
                // Exchange marks the primary address by an upper-case prefix ("SMTP:").
                IsPrimaryAddress = colon <= 0 || prefix == prefix.ToUpperInvariant()
            };
        }

        public override string ToString()
        {
            return (IsPrimaryAddress ? Prefix : Prefix.ToLowerInvariant()) + ":" + AddressString;
        }
    }

    [Serializable]
    public class ProxyAddressCollection : MultiValuedProperty<ProxyAddress>
    {
    }

    /// <summary>A word or phrase of a transport rule condition.</summary>
    [Serializable]
    public struct Word
    {
        public Word(string value)
        {
            Value = value;
        }

        public string Value { get; }

        public override string ToString()
        {
            return Value;
        }
    }

    /// <summary>An IP address range of a transport rule or connector.</summary>
    [Serializable]
    public class IPRange
    {
        public enum Format
        {
            SingleAddress,
            LoHi,
            CIDR
        }

        public Format RangeFormat { get; set; }
        public IPAddress LowerBound { get; set; }
        public IPAddress UpperBound { get; set; }
        public short CIDRLength { get; set; }
    }

    /// <summary>A spam confidence level, 0..9.</summary>
    [Serializable]
    public struct SclValue
    {
        public SclValue(int value)
        {
            Value = value;
        }

        public int Value { get; }
    }

    [Serializable]
    public struct ByteQuantifiedSize
    {
        private readonly ulong bytes;

        public ByteQuantifiedSize(ulong bytes)
        {
            this.bytes = bytes;
        }

        public ulong ToBytes()
        {
            return bytes;
        }
    }

    /// <summary>A limit that is either a value or "Unlimited".</summary>
    [Serializable]
    public struct Unlimited<T> where T : struct
    {
        private readonly T? value;

        public Unlimited(T value)
        {
            this.value = value;
        }

        public static Unlimited<T> UnlimitedValue
        {
            get { return new Unlimited<T>(); }
        }

        public bool IsUnlimited
        {
            get { return !value.HasValue; }
        }

        public T Value
        {
            get
            {
                if (!value.HasValue)
                    throw new InvalidOperationException("The limit is unlimited and has no value.");
                return value.Value;
            }
        }
    }

    /// <summary>An address space of a send connector, e.g. "SMTP:*;1".</summary>
    [Serializable]
    public class AddressSpace
    {
        public string Type { get; set; }
        public string Address { get; set; }
        public int Cost { get; set; }
    }

    [Serializable]
    public class Hostname
    {
        public Hostname(string hostname)
        {
            HostnameString = hostname;
        }

        public string HostnameString { get; }
    }

    /// <summary>A smart host of a send connector: a DNS name or an IP address.</summary>
    [Serializable]
    public class SmartHost
    {
        public Hostname Domain { get; set; }
        public IPAddress Address { get; set; }
    }
}
