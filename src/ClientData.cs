using System;
using System.Collections.Generic;

/// <summary>
/// Ids kept on the device by ClientSaveDataManager and sent with the user-info request.
/// </summary>
[Serializable]
public class AvatarsClientData
{
    public List<long> datas;
}

[Serializable]
public class BuddiesClientData
{
    public List<int> datas;
}

[Serializable]
public class ItemsClientData
{
    public List<long> datas;
}

[Serializable]
public class SkillsClientData
{
    public List<string> datas;
}

[Serializable]
public class PVFDataClientData
{
    public List<int> datas;
}
