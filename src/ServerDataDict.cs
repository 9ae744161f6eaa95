/*
 * Settings holder of plain public fields: host addresses, integer switches, a download url, one
 * hot-update host and port plus a list of them, and a list of integers.
 */
using System.Collections.Generic;

/// <summary>
/// Server settings handed to the scripts (see ServerDataDictWrap).
/// </summary>
public class ServerDataDict
{
    public string gate_ip;
    public string log_ip;
    public string res_ip;
    public int is_house;
    public int ani_addiction;
    public string download_url;
    public HostInfoConfig hot_update;
    public List<HostInfoConfig> hot_update_version;
    public List<int> user_debug_list;
    public int is_debug;
}

public class HostInfoConfig
{
    public string host;
    public int port;
}
