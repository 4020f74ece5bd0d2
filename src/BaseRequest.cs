/*
 * Holds one outgoing request: its command, its expected response command and its payload, plus two
 * flags for whether it was sent and whether its response arrived. Callers set the flags through
 * the setters, except that CheckGetResponse sets the response flag itself.
 */
using Sfs2X.Entities.Data;

public class BaseRequest
{
    private string strCmd;
    private string strResCmd;
    private ISFSObject pRequestData;
    private bool bIsSended;
    private bool bHasGetResponse;

    public BaseRequest()
    {
        strCmd = string.Empty;
        strResCmd = string.Empty;
        pRequestData = null;

        bIsSended = false;
        bHasGetResponse = false;
    }
     
    public void SetRequest(string cmd, string resCmd, ISFSObject param)
    {
        strCmd = cmd;
        strResCmd = resCmd;
        pRequestData = param;
    }
    public string GetCommand()
    {
        return strCmd;
    }
    public string GetResponseCommand()
    {
        return strResCmd;
    }
    public ISFSObject GetRequestData()
    {
        return pRequestData;
    }


    /// <summary>
    /// Returns true only the first time it is given strCmd, not strResCmd. For example, after
    /// SetRequest("a","b",p), CheckGetResponse("a") returns true, a second call returns false, and
    /// CheckGetResponse("b") returns false.
    /// </summary>
    public bool CheckGetResponse(string cmd)
    {
        if (bHasGetResponse == true)
            return false;

        if (this.strCmd != cmd)
            return false;

        bHasGetResponse = true;
        return true;
    }

    public bool IsGetResponse()
    {
        return bHasGetResponse;
    }
    public void setGetResponseState(bool state)
    {
        bHasGetResponse = state;
    }

    public bool IsSended()
    {
        return bIsSended;
    }
    public void setSendState(bool state)
    {
        bIsSended = state;
    }
}
