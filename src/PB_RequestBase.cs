using UnityEngine;
using System.Collections;
using LitJson;

/// <summary>
/// The state of one server call and the reply tables shared by its parser: an ok table has
/// status "ok" and type PB_NO_ERROR; every failure table has another type and an int "code".
/// </summary>
public partial class PB_Request
{
	public PlayblazerRequest request;
	public PB_requestState status = PB_requestState.NONE;
	public int index = -1;
	public bool bIsValid = false;
	public string url = null;
	/// <summary>
	/// null for a GET request.
	/// </summary>
	public WWWForm form = null;
	public string extraInfo = null;

	// ------------------------------------------------------------------

	/// <summary>
	/// For replies that carry nothing but their status.
	/// </summary>
	public Hashtable getCommonResponse(string jsonString)
	{
		JsonReader r = new JsonReader(jsonString);
		while(r.Read())
		{
			if(r.Token.ToString() == "PropertyName" && r.Value.ToString() == "status")
			{
				Hashtable ht = getStatusErrorResponse(r);
				if(ht != null)
					return ht;
				return getRequestResponseOk(request, extraInfo);
			}
		}
		return getParsingErrorResponse(request);
	}

	/// <summary>
	/// Called with the reader on the "status" name. Reads the status value: "ok" gives null.
	/// Anything else is an error whose details follow as
	/// "error": {"code": int, "code_str": str, "message": str}, read into the returned table.
	/// </summary>
	public Hashtable getStatusErrorResponse(JsonReader r)
	{
		r.Read();
		if(r.Token.ToString() == "String" && r.Value.ToString() == "ok")
			return null;

		Hashtable ht = new Hashtable();
		ht["status"] = (r.Value != null) ? r.Value.ToString() : "error";
		ht["type"] = PlayblazerRequestError.PB_SERVER_ERROR;
		ht["request"] = request;
		int code = (int)PlayblazerRequestError.PB_SERVER_ERROR;

		if(r.Read() && r.Token.ToString() == "PropertyName" && r.Value.ToString() == "error")
		{
			r.Read();
			if(r.Token.ToString() == "ObjectStart")
			{
				while(r.Read() && r.Token.ToString() != "ObjectEnd")
				{
					if(r.Token.ToString() == "PropertyName")
					{
						string key = r.Value.ToString();
						r.Read();
						if(r.Value != null)
						{
							if(key == "code")
								code = System.Convert.ToInt32(r.Value.ToString());
							else
								ht[key] = r.Value.ToString();
						}
					}
				}
			}
		}
		ht["code"] = code;
		if(extraInfo != null)
			ht["extraInfo"] = extraInfo;
		return ht;
	}

	public Hashtable getRequestResponseOk(PlayblazerRequest req, string extraInfo)
	{
		Hashtable ht = new Hashtable();
		ht.Add("status", "ok");
		ht.Add("type", PlayblazerRequestError.PB_NO_ERROR);
		ht.Add("request", req);
		if(extraInfo != null)
			ht.Add("extraInfo", extraInfo);
		return ht;
	}

	/// <summary>
	/// The reply was ok but held nothing to return.
	/// </summary>
	public Hashtable getNoDataErrorResponse(PlayblazerRequest req)
	{
		return getLocalErrorResponse(req, PlayblazerRequestError.PB_NO_DATA_ERROR);
	}

	/// <summary>
	/// No reply, or a reply that is not JSON.
	/// </summary>
	public Hashtable getParsingErrorResponse(PlayblazerRequest req)
	{
		return getLocalErrorResponse(req, PlayblazerRequestError.PB_PARSING_ERROR);
	}

	private Hashtable getLocalErrorResponse(PlayblazerRequest req, PlayblazerRequestError type)
	{
		Hashtable ht = new Hashtable();
		ht.Add("status", "error");
		ht.Add("type", type);
		ht.Add("request", req);
		ht.Add("code", (int)type);
		if(extraInfo != null)
			ht.Add("extraInfo", extraInfo);
		return ht;
	}
}
