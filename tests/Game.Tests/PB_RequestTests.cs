using System.Collections;
using Xunit;

// How PB_Request.ParseRequestResponse turns a server reply into what PlayblazerManager hands on:
// the parsed object for an ok reply, else a table whose int "code" GameManager's failure handlers read.
public class PB_RequestTests
{
    public PB_RequestTests()
    {
        // setMode reads the login from PlayerPrefs, kept under the data path
        RulesGame.NewDataPath();
    }

    static object Parse(PlayblazerRequest request, string reply)
    {
        PB_Request req = new PB_Request();
        req.request = request;
        object data = req.ParseRequestResponse(reply);
        Assert.Equal(PB_requestState.DONE, req.status);
        return data;
    }

    [Fact]
    public void OkReplyGivesTheProfileOrAnOkTable()
    {
        PB_Profile profile = (PB_Profile)Parse(PlayblazerRequest.PB_GET_PROFILE,
            "{\"status\":\"ok\",\"attribs\":{\"first_name\":\"Ann\",\"fbid\":\"fb7\",\"save_data\":\"{\\\"coins\\\":5}\"}," +
            "\"profile_scores\":{\"level\":3,\"wins\":2},\"wallet\":{\"currency\":40},\"login_status\":\"online\"}");
        Assert.Equal("Ann", profile.first_name);
        Assert.Equal("fb7", profile.userId);
        Assert.Equal("fb", profile.mode);
        Assert.Equal("{\"coins\":5}", profile.extras["save_data"]);
        Assert.Equal(3, profile.level);
        Assert.Equal(2, profile.wins);
        Assert.Equal(40f, profile.currency);
        Assert.Equal("online", profile.login_status);

        Hashtable ok = (Hashtable)Parse(PlayblazerRequest.PB_CREATE_PROFILE, "{\"status\":\"ok\"}");
        Assert.Equal(PlayblazerRequestError.PB_NO_ERROR, ok["type"]);
    }

    // the status is read by the shared reader both where the reply carries only its status and
    // where a request walks the reply itself
    [Theory]
    [InlineData(PlayblazerRequest.PB_CREATE_PROFILE)]
    [InlineData(PlayblazerRequest.PB_GET_PROFILE)]
    public void ErrorStatusGivesTheServersCode(PlayblazerRequest request)
    {
        Hashtable error = (Hashtable)Parse(request,
            "{\"status\":\"error\",\"error\":{\"code\":-10004,\"code_str\":\"EXISTS\",\"message\":\"profile exists\"},\"attribs\":{\"first_name\":\"Ann\"}}");
        Assert.Equal(PlayblazerRequestError.PB_SERVER_ERROR, error["type"]);
        Assert.Equal(-10004, (int)error["code"]);
        Assert.Equal("profile exists", error["message"]);
        Assert.Equal(request, error["request"]);
    }

    // no reply (a failed WWW), a reply that is not JSON, and JSON without a status
    [Theory]
    [InlineData(PlayblazerRequest.PB_GET_PROFILE, null)]
    [InlineData(PlayblazerRequest.PB_CREATE_PROFILE, "{\"status\":}")]
    [InlineData(PlayblazerRequest.PB_CREATE_PROFILE, "{\"profile\":{}}")]
    public void UnreadableReplyGivesAParsingError(PlayblazerRequest request, string reply)
    {
        Hashtable error = (Hashtable)Parse(request, reply);
        Assert.Equal(PlayblazerRequestError.PB_PARSING_ERROR, error["type"]);
        Assert.Equal((int)PlayblazerRequestError.PB_PARSING_ERROR, (int)error["code"]);
    }
}
