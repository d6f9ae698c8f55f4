/*
 * Newtonsoft.Json models for a ubus network device status reply. The top-level type maps only two
 * device entries by their JSON keys. Each entry is parsed into the same device shape, with nested
 * address lists, traffic counters, interface flags and link state. Collections and nested objects
 * start non-null, so a key absent from the reply leaves an empty value rather than null.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

/// <summary>
/// Device keys other than these two are ignored under default Newtonsoft settings.
/// </summary>
public class UbusNetworkDevicesReponse
{
    [JsonProperty("xfrm_voxi")]
    public UbusNetworkDeviceReponse XfrmVoxi { get; set; }
    
    [JsonProperty("l2tp-MT")]
    public UbusNetworkDeviceReponse MT { get; set; }
}

/// <summary>
/// Both device entries above use this type, so both keys yield the same fields.
/// </summary>
public class UbusNetworkDeviceReponse
{  
    [JsonProperty("name")]
    public string Name { get; set; }

    [JsonProperty("wireless")]
    public bool Wireless { get; set; }

    [JsonProperty("up")]
    public bool Up { get; set; }


    [JsonProperty("mtu")]
    public int Mtu { get; set; }

    [JsonProperty("qlen")]
    public int Qlen { get; set; }

    [JsonProperty("devtype")]
    public string Devtype { get; set; }

    [JsonProperty("ipaddrs")]
    public List<IpAddress> IpAddresses { get; set; } = new();

    [JsonProperty("ip6addrs")]
    public List<Ip6Address> Ip6Addresses { get; set; } = new();

    [JsonProperty("stats")]
    public Stats Stats { get; set; } = new();

    [JsonProperty("flags")]
    public Flags Flags { get; set; } = new();

    [JsonProperty("link")]
    public Link Link { get; set; } = new();
}

public class IpAddress
{
    [JsonProperty("address")]
    public string Address { get; set; }

    [JsonProperty("netmask")]
    public string Netmask { get; set; }
}

public class Ip6Address
{
    [JsonProperty("address")]
    public string Address { get; set; }

    [JsonProperty("netmask")]
    public string Netmask { get; set; }
}

/// <summary>
/// Byte counters are long, while packet, error and drop counters are int, so a count above the int
/// range fails deserialization.
/// </summary>
public class Stats
{
    [JsonProperty("rx_bytes")]
    public long RxBytes { get; set; }

    [JsonProperty("tx_bytes")]
    public long TxBytes { get; set; }

    [JsonProperty("tx_errors")]
    public int TxErrors { get; set; }

    [JsonProperty("rx_errors")]
    public int RxErrors { get; set; }

    [JsonProperty("tx_packets")]
    public int TxPackets { get; set; }

    [JsonProperty("rx_packets")]
    public int RxPackets { get; set; }

    [JsonProperty("multicast")]
    public int Multicast { get; set; }

    [JsonProperty("collisions")]
    public int Collisions { get; set; }

    [JsonProperty("rx_dropped")]
    public int RxDropped { get; set; }

    [JsonProperty("tx_dropped")]
    public int TxDropped { get; set; }
}

/// <summary>
/// Interface flag bits, reported separately from the device-level up field.
/// </summary>
public class Flags
{
    [JsonProperty("up")]
    public bool Up { get; set; }

    [JsonProperty("broadcast")]
    public bool Broadcast { get; set; }

    [JsonProperty("promisc")]
    public bool Promisc { get; set; }

    [JsonProperty("loopback")]
    public bool Loopback { get; set; }

    [JsonProperty("noarp")]
    public bool NoArp { get; set; }

    [JsonProperty("multicast")]
    public bool Multicast { get; set; }

    [JsonProperty("pointtopoint")]
    public bool PointToPoint { get; set; }
}

/// <summary>
/// Carrier presence and link state transition counts for the device.
/// </summary>
public class Link
{
    [JsonProperty("carrier")]
    public bool Carrier { get; set; }

    [JsonProperty("changes")]
    public int Changes { get; set; }

    [JsonProperty("up_count")]
    public int UpCount { get; set; }

    [JsonProperty("down_count")]
    public int DownCount { get; set; }
}
