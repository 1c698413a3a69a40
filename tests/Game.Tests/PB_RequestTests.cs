using System.Collections;
using System.Collections.Generic;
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

    static object Parse(PlayblazerRequest request, string reply, string extraInfo = null)
    {
        PB_Request req = new PB_Request();
        req.request = request;
        req.extraInfo = extraInfo;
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

    // keys in another order than the server's: the sessions before the profile's sections, the
    // wallet and bet before the challenge's session id, the wallet before the status
    [Fact]
    public void KeysInAnotherOrderParse()
    {
        PB_Profile profile = (PB_Profile)Parse(PlayblazerRequest.PB_GET_PROFILE,
            "{\"status\":\"ok\",\"active_sessions\":[{\"sess_id\":\"s1\",\"users\":[{},{}]}],\"attribs\":{\"first_name\":\"Ann\"}}");
        Assert.Equal("s1", profile.active_sessions[0].sess_id);
        Assert.Equal("Ann", profile.first_name);

        PB_NewChallenge challenge = (PB_NewChallenge)Parse(PlayblazerRequest.PB_SEND_NEW_CHALLENGE,
            "{\"status\":\"ok\",\"wallet\":{\"currency\":40},\"bet\":{\"amount\":5},\"sess_id\":\"s2\"}");
        Assert.Equal(40f, challenge.currency);
        Assert.Equal(5, challenge.bet_amount);

        Hashtable wallet = (Hashtable)Parse(PlayblazerRequest.PB_GET_WALLET_CURRENCY, "{\"wallet\":{\"currency\":40},\"status\":\"ok\"}");
        Assert.Equal(PlayblazerRequestError.PB_NO_ERROR, wallet["type"]);
        Assert.Equal("40", wallet["currency"]);
        wallet = (Hashtable)Parse(PlayblazerRequest.PB_DEBIT_WALLET_CURRENCY, "{\"updated_wallet\":{\"currency\":35},\"status\":\"ok\"}");
        Assert.Equal("35", wallet["currency"]);
    }

    // a challenge notification without its sender is still handed on
    [Fact]
    public void ChallengeNotificationWithoutSenderKept()
    {
        PB_Notifications notifs = (PB_Notifications)Parse(PlayblazerRequest.PB_GET_NOTIFICATIONS,
            "{\"status\":\"ok\",\"notifications\":{\"count\":1,\"msgs\":[{\"msg\":\"new_challenge\",\"custom\":{\"sessid\":\"s3\",\"score\":120}}]}}");
        Assert.Equal("s3", notifs.getNewChallengeData()[0].sessId);
    }

    // a session the server failed to delete is left out of the deleted ones, whatever the order of
    // its failure entry's keys
    [Fact]
    public void BulkDeleteLeavesOutTheFailedSession()
    {
        List<string> deleted = (List<string>)Parse(PlayblazerRequest.PB_BULK_DELETE_SESSIONS,
            "{\"status\":\"ok\",\"failed_count\":1,\"failed_requests\":[{\"error\":{\"message\":\"No such session\",\"code\":-40001,\"code_str\":\"SESSION_NOT_FOUND\"},\"sess_id\":\"b\"}]}",
            "[\"a\",\"b\"]");
        Assert.Equal(new[] { "a" }, deleted);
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
