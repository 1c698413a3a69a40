/*
 * Turns the JSON text of a server reply into a result object whose type is chosen by the request
 * field, such as a PB_Profile, a list of profiles, a PB_Notifications, a leaderboard, a list of
 * ids or a Hashtable. Each case walks a LitJson.JsonReader token by token: the outer loop sees
 * every property name that no inner loop has already consumed, and each recognised key reads its
 * own value with an explicit Read. A status key is handed to getStatusErrorResponse; a non-null
 * table from it stops the walk and becomes the result, and the data == null tests at the end of
 * the cases keep that table in place. Text that is null or fails PlayblazerManager.IsJson gets
 * getParsingErrorResponse instead, and status is set to DONE once the switch finishes without an
 * exception.
 */
using System.Collections;

public partial class PB_Request
{
	/// <summary>
	/// Callers get back an object whose runtime type depends on request, or null when a case finds
	/// nothing to return or request has no case here, so the result has to be cast according to
	/// request. Besides its argument, the method reads the request, extraInfo and index fields of
	/// the enclosing PB_Request and writes status at the end.
	/// </summary>
	public object ParseRequestResponse(string jsonString)
	{
		// The log line is written before any parsing, so it shows the request and the status it
		// had on arrival, even when the text later turns out not to be JSON.
		PlayblazerManager.PB_DebugLog("ParseRequestResponse " + request.ToString() + " " + status.ToString());
		
		// data stays null until a case fills it or an error table replaces it. Most cases assign
		// their own result only if data is still null at the end, which is how an error found
		// earlier in the reply wins over a half-built object.
		object data = null;
		
		// The null test comes first, so IsJson is never called with null. Either failure skips the
		// whole switch and goes to the parsing-error branch at the end.
		if(jsonString != null && PlayblazerManager.IsJson(jsonString))
		{
			// There is no default label. A request value without a case leaves data null, so the
			// method returns null for it while still marking the request DONE.
			switch(request)
			{
			case PlayblazerRequest.PB_CREATE_PROFILE:
				// Replies that carry nothing but a status go through getCommonResponse, which
				// receives the whole string rather than a reader; the same call serves every other
				// status-only request below.
				data =  getCommonResponse(jsonString);
				break;
			case PlayblazerRequest.PB_GET_PROFILE:
				// The reader is walked flat. The outer loop visits every token in turn, and a
				// branch that recognises a key takes over the reader to consume that key's value,
				// so the outer loop resumes on the token after the value.
				LitJson.JsonReader r = new LitJson.JsonReader(jsonString);
				// Set only when getStatusErrorResponse reports an error. The loop condition tests
				// it before calling Read, so no further token is consumed once an error is found.
				bool bFoundError = false;
				
				// The profile is made lazily by whichever recognised section arrives first. If the
				// reply has none of an attribs object, a profile_scores object, a string
				// picture_url, a wallet currency, a string login_status or an active session with
				// two users, it stays null and this case returns null.
				PB_Profile tempKeyProfile = null;
				
				while(!bFoundError && r.Read())
				{
					// Only property names steer the parse. Value tokens reached here belong to
					// keys that no branch handles, and they are passed over one token at a time.
					if(r.Token.ToString() == "PropertyName")
					{
						
						if(r.Value.ToString() == "status")
						{
							// The reader is handed over while it sits on the status key. A
							// non-null table is taken as the error result and ends the walk at the
							// next loop test; a null result lets parsing go on with the rest of
							// the reply.
							Hashtable ht = getStatusErrorResponse(r);
							if(ht!=null)
							{
								bFoundError = true;
								data = ht;
							}
						}
						else if(r.Value.ToString() == "attribs")
						{
							// Read moves from the key to its value. When the value is not an
							// object the branch does nothing more, and the outer loop continues
							// from the token after it.
							r.Read();
							if(r.Token.ToString()=="ObjectStart")
							{
								// The profile may already exist if profile_scores, picture_url,
								// wallet, login_status or active_sessions came earlier in the
								// text; the attribs fields are then added to that same object.
								if(tempKeyProfile == null)
									tempKeyProfile = new PB_Profile();
								// Key and value pairs are consumed until the first ObjectEnd,
								// which is the end of attribs itself as long as none of the values
								// read here is an object of its own.
								while(r.Read() && r.Token.ToString() != "ObjectEnd")
								{
									if(r.Token.ToString() == "PropertyName")
									{
										if(r.Value.ToString()=="first_name")
										{
											// Each identity key reads its value and stores it only
											// for a String token. A JSON null gives a null Value,
											// and a number or Boolean has another token, so both
											// leave the field unchanged.
											r.Read();
											if(r.Token.ToString()=="String" && r.Value != null)
												tempKeyProfile.first_name = r.Value.ToString();
										}
										else if(r.Value.ToString()=="last_name")
										{
											r.Read();
											if(r.Token.ToString()=="String" && r.Value != null)
												tempKeyProfile.last_name = r.Value.ToString();
										}
										else if(r.Value.ToString()=="deviceid")
										{
											r.Read();
											if(r.Token.ToString()=="String" && r.Value != null)
												tempKeyProfile.deviceId = r.Value.ToString();
										}
										else if(r.Value.ToString()=="fbid")
										{
											r.Read();
											if(r.Token.ToString()=="String" && r.Value != null)
												tempKeyProfile.fbId = r.Value.ToString();
										}
										else if(r.Value.ToString()=="email")
										{
											r.Read();
											if(r.Token.ToString()=="String" && r.Value != null)
											{
												// The value is read so that the next pass of the
												// loop starts on a key rather than on this email
												// value.
												if(tempKeyProfile.userId == null)
												{
												}
											}
										}
										else if(r.Value.ToString()=="picture_url")
										{
											r.Read();
											if(r.Token.ToString()=="String" && r.Value != null)
												tempKeyProfile.icon_url = r.Value.ToString();
										}
										else if(r.Value.ToString()=="district")
										{
											r.Read();
											if(r.Token.ToString()=="String" && r.Value != null)
												tempKeyProfile.district = r.Value.ToString();
										}
										else
										{
											// Any other attribs key is kept in extras as text. The
											// key is taken before Read because Read replaces
											// Value, and Hashtable.Add throws ArgumentException on
											// a key already present, so a key repeated inside one
											// attribs object ends the parse with that exception.
											string key  = r.Value.ToString();
											r.Read();
											if(r.Value != null)
											{
												if(tempKeyProfile.extras == null)
													tempKeyProfile.extras = new Hashtable();
												tempKeyProfile.extras.Add(key,r.Value.ToString());
											}
										}
									}
								}
								if(tempKeyProfile  != null)
								{
									// setMode runs once per attribs object, after all its keys are
									// in, so it works from the final first_name, deviceId, fbId
									// and other identity values rather than a partial set.
									tempKeyProfile.setMode();
								}
							}
						}
						else if(r.Value.ToString() == "profile_scores" )
						{
							// profile_scores is read the same way as attribs: Read to the value,
							// then key and value pairs until ObjectEnd, creating the profile if
							// nothing earlier did.
							r.Read();
							if(r.Token.ToString()=="ObjectStart")
							{
								if(tempKeyProfile == null)
									tempKeyProfile = new PB_Profile();
								
								while(r.Read() && r.Token.ToString() != "ObjectEnd")
								{
									if(r.Token.ToString() == "PropertyName")
									{
										if(r.Value.ToString()=="level")
										{
											r.Read();
											// The four counters accept only an Int token. LitJson
											// reports whole numbers beyond Int32 as Long and
											// numbers with a fraction or exponent as Double, and
											// such values leave the counter unchanged.
											if(r.Token.ToString()=="Int" && r.Value != null)
												tempKeyProfile.level = System.Convert.ToInt32(r.Value.ToString());
										}
										else if(r.Value.ToString()=="played")
										{
											r.Read();
											if(r.Token.ToString()=="Int" && r.Value != null)
												tempKeyProfile.played = System.Convert.ToInt32(r.Value.ToString());
										}
										else if(r.Value.ToString()=="wins")
										{
											r.Read();
											if(r.Token.ToString()=="Int" && r.Value != null)
												tempKeyProfile.wins = System.Convert.ToInt32(r.Value.ToString());
										}
										else if(r.Value.ToString()=="losses")
										{
											r.Read();
											if(r.Token.ToString()=="Int" && r.Value != null)
												tempKeyProfile.losses = System.Convert.ToInt32(r.Value.ToString());
										}
										else if(r.Value.ToString()=="xp")
										{
											r.Read();
											// xp, hp and rp take any non-null value and convert
											// its text with Convert.ToSingle, so an Int 12 becomes
											// 12f and a Double 3.5 becomes 3.5f. A string that is
											// not a number makes the conversion throw
											// FormatException.
											if(r.Value != null)
												tempKeyProfile.xp = System.Convert.ToSingle(r.Value.ToString());
										}
										else if(r.Value.ToString()=="hp")
										{
											r.Read();
											if(r.Value != null)
												tempKeyProfile.hp = System.Convert.ToSingle(r.Value.ToString());
										}
										else if(r.Value.ToString()=="rp")
										{
											r.Read();
											if(r.Value != null)
												tempKeyProfile.rp = System.Convert.ToSingle(r.Value.ToString());
										}
										
										else if(r.Value.ToString()=="level_completion")
										{
											r.Read();
											// level_completion is converted the same way as xp and
											// stored on the profile.
											if(r.Value != null)
												tempKeyProfile.level_completion = System.Convert.ToSingle(r.Value.ToString());
										}
									}
								}
							}
						}
						else if(r.Value.ToString() == "picture_url" )
						{
							// A picture_url at the top level also sets icon_url. When it appears
							// both here and inside attribs, whichever comes later in the text is
							// the value kept.
							r.Read();
							if(r.Token.ToString()=="String" && r.Value != null)
							{
								if(tempKeyProfile == null)
									tempKeyProfile = new PB_Profile();
								tempKeyProfile.icon_url = r.Value.ToString();
							}
						}
						else if(r.Value.ToString() == "wallet" )
						{
							r.Read();
							if(r.Token.ToString()=="ObjectStart")
							{
								// Only currency is taken from the wallet; any other wallet key and
								// its value pass through this loop without effect.
								while(r.Read() && r.Token.ToString() != "ObjectEnd")
								{
									if(r.Token.ToString() == "PropertyName" && r.Value.ToString() == "currency" )
									{
										r.Read();
										if(r.Value != null)
										{
											if(tempKeyProfile == null)
												tempKeyProfile = new PB_Profile();
											// Any non-null currency value is converted from its
											// text, so an Int 150 becomes 150f. The profile is
											// created here only when such a value is present.
											tempKeyProfile.currency = System.Convert.ToSingle(r.Value.ToString());
										}
									}
								}
							}
						}
						else if(r.Value.ToString() == "login_status" )
						{
							// login_status is stored only when it is a string, and like the other
							// sections it also creates the profile if nothing earlier did.
							r.Read();
							if(r.Token.ToString()=="String" && r.Value != null)
							{
								if(tempKeyProfile == null)
									tempKeyProfile = new PB_Profile();
								tempKeyProfile.login_status = r.Value.ToString();
							}
						}
						else if(r.Value.ToString() == "active_sessions" )
						{
							// active_sessions is an array of session objects. Each one is parsed
							// into a PB_Session and, once its object ends, kept only if both of
							// its users were filled.
							r.Read();
							if(r.Token.ToString()=="ArrayStart")
							{
								while(r.Read() && r.Token.ToString() != "ArrayEnd")
								{
									if(r.Token.ToString()=="ObjectStart")
									{
										// A fresh session is made for each array element, so
										// values from one session never carry into the next.
										PB_Session tempSession = new PB_Session();
										while(r.Read() && r.Token.ToString() != "ObjectEnd")
										{
											if(r.Token.ToString() == "PropertyName")
											{
												if(r.Value.ToString()=="attribs")
												{
													r.Read();
													if(r.Token.ToString()=="ObjectStart")
													{
														// The session's own attribs object is consumed token
														// by token to reach its end; nothing from it is
														// stored.
														while(r.Read() && r.Token.ToString() != "ObjectEnd")
														{
															
														}
													}
												}
												else if(r.Value.ToString()=="has_rounds")
												{
													r.Read();
													if(r.Value != null)
													{
														// Convert.ToBoolean accepts the texts True and False
														// in any letter case, which is what a LitJson
														// Boolean value prints. Other text, such as a
														// number, makes it throw FormatException.
														bool hasRounds = System.Convert.ToBoolean(r.Value.ToString());
													}
												}
												else if(r.Value.ToString()=="users")
												{
													r.Read();
													if(r.Token.ToString()=="ArrayStart")
													{
														while(r.Read() && r.Token.ToString() != "ArrayEnd")
														{
															if(r.Token.ToString()=="ObjectStart")
															{
																PB_User tempUser = null;
																// The first user object in the users array fills
																// user_1 and the second fills user_2. tempUser
																// points at whichever slot was just made, so the
																// code below writes into it.
																if(tempSession.user_1 == null)
																{
																	tempSession.user_1 = new PB_User();
																	tempUser = tempSession.user_1;
																}
																else if(tempSession.user_2 == null)
																{
																	tempSession.user_2 = new PB_User();
																	tempUser = tempSession.user_2;
																}
																while(r.Read() && r.Token.ToString() != "ObjectEnd")
																{
																	if(r.Token.ToString() == "PropertyName")
																	{
																		if(r.Value.ToString()=="attribs")
																		{
																			r.Read();
																			if(r.Token.ToString()=="ObjectStart")
																			{
																				while(r.Read() && r.Token.ToString() != "ObjectEnd")
																				{
																					if(r.Token.ToString() == "PropertyName")
																					{
																						// A session user's attribs carry the same identity
																						// keys as the profile's attribs, with email stored
																						// here as well; unknown keys go to the user's
																						// extras.
																						if(r.Value.ToString()=="first_name")
																						{
																							r.Read();
																							if(r.Token.ToString()=="String" && r.Value != null)
																								tempUser.first_name = r.Value.ToString();
																						}
																						else if(r.Value.ToString()=="last_name")
																						{
																							r.Read();
																							if(r.Token.ToString()=="String" && r.Value != null)
																								tempUser.last_name = r.Value.ToString();
																						}
																						else if(r.Value.ToString()=="deviceid")
																						{
																							r.Read();
																							if(r.Token.ToString()=="String" && r.Value != null)
																								tempUser.deviceId = r.Value.ToString();
																						}
																						else if(r.Value.ToString()=="fbid")
																						{
																							r.Read();
																							if(r.Token.ToString()=="String" && r.Value != null)
																								tempUser.fbId = r.Value.ToString();
																						}
																						else if(r.Value.ToString()=="email")
																						{
																							r.Read();
																							if(r.Token.ToString()=="String" && r.Value != null)
																								tempUser.email = r.Value.ToString();
																						}
																						else if(r.Value.ToString()=="district")
																						{
																							r.Read();
																							if(r.Token.ToString()=="String" && r.Value != null)
																								tempUser.district = r.Value.ToString();
																						}
																						else
																						{
																							string key  = r.Value.ToString();
																							r.Read();
																							if(r.Value != null)
																							{
																								if(tempUser.extras == null)
																									tempUser.extras = new Hashtable();
																								// As for the profile, Add throws if the same key
																								// appears twice inside one user's attribs object.
																								tempUser.extras.Add(key,r.Value.ToString());
																							}
																						}
																					}
																				}
																				if(tempUser != null)
																				{
																					// setMode runs after the user's attribs close, which
																					// is before the session and round scores below
																					// compare identity fields against this user.
																					tempUser.setMode();
																				}
																			}
																		}
																		else if(r.Value.ToString()=="profile_scores")
																		{
																			// The user's profile_scores fill level, played, wins
																			// and losses from Int tokens only, and xp, hp and rp
																			// from any non-null value converted through its
																			// text.
																			r.Read();
																			if(r.Token.ToString()=="ObjectStart")
																			{
																				while(r.Read() && r.Token.ToString() != "ObjectEnd")
																				{
																					if(r.Token.ToString() == "PropertyName")
																					{
																						if(r.Value.ToString()=="level")
																						{
																							r.Read();
																							if(r.Token.ToString()=="Int" && r.Value != null)
																								tempUser.level = System.Convert.ToInt32(r.Value.ToString());
																						}
																						else if(r.Value.ToString()=="played")
																						{
																							r.Read();
																							if(r.Token.ToString()=="Int" && r.Value != null)
																								tempUser.played = System.Convert.ToInt32(r.Value.ToString());
																						}
																						else if(r.Value.ToString()=="wins")
																						{
																							r.Read();
																							if(r.Token.ToString()=="Int" && r.Value != null)
																								tempUser.wins = System.Convert.ToInt32(r.Value.ToString());
																						}
																						else if(r.Value.ToString()=="losses")
																						{
																							r.Read();
																							if(r.Token.ToString()=="Int" && r.Value != null)
																								tempUser.losses = System.Convert.ToInt32(r.Value.ToString());
																						}
																						else if(r.Value.ToString()=="xp")
																						{
																							r.Read();
																							if(r.Value != null)
																								tempUser.xp = System.Convert.ToSingle(r.Value.ToString());
																						}
																						else if(r.Value.ToString()=="hp")
																						{
																							r.Read();
																							if(r.Value != null)
																								tempUser.hp = System.Convert.ToSingle(r.Value.ToString());
																						}
																						else if(r.Value.ToString()=="rp")
																						{
																							r.Read();
																							if(r.Value != null)
																								tempUser.rp = System.Convert.ToSingle(r.Value.ToString());
																						}
																						
																						else if(r.Value.ToString()=="level_completion")
																						{
																							// level_completion is consumed here so the loop
																							// stays aligned on keys; no field of the session
																							// user is set from it.
																							r.Read();
																						}
																					}
																				}
																			}
																		}
																		else if(r.Value.ToString()== "state")
																		{
																			// state is a per-user string inside the session,
																			// read directly under the user object rather than
																			// under attribs.
																			r.Read();
																			if(r.Token.ToString()=="String" && r.Value != null)
																				tempUser.state = r.Value.ToString();
																		}
																		else if(r.Value.ToString()=="picture_url")
																		{
																			r.Read();
																			if(r.Token.ToString()=="String" && r.Value != null)
																				tempUser.icon_url = r.Value.ToString();
																		}
																	}
																}
															}
														}
													}
												}
												else if(r.Value.ToString()=="sess_id")
												{
													// Session id and the start and end time strings are
													// kept only for String tokens.
													r.Read();
													if(r.Token.ToString()=="String" && r.Value != null)
														tempSession.sess_id = r.Value.ToString();
												}
												else if(r.Value.ToString()=="start_time")
												{
													r.Read();
													if(r.Token.ToString()=="String" && r.Value != null)
														tempSession.start_time = r.Value.ToString();
												}
												else if(r.Value.ToString()=="end_time")
												{
													r.Read();
													if(r.Token.ToString()=="String" && r.Value != null)
														tempSession.end_time = r.Value.ToString();
												}
												else if(r.Value.ToString()=="start_time_timestamp")
												{
													r.Read();
													// The start timestamp converts the value's text with
													// Convert.ToInt64, so an Int or Long number is
													// accepted and a fractional one throws. The end
													// timestamp below is read only to keep the reader on
													// keys.
													if(r.Value != null)
														tempSession.timeStamp = System.Convert.ToInt64(r.Value.ToString());
												}
												else if(r.Value.ToString()=="end_time_timestamp")
												{
													r.Read();
													if(r.Value != null)
													{
													}
												}
												else if(r.Value.ToString()=="session_scores")
												{
													// session_scores holds one entry per player. Each
													// entry is matched to a user already on the session,
													// so users must come before session_scores inside
													// the session object; otherwise user_1 or user_2 is
													// still null and every entry is dropped.
													r.Read();
													if(r.Token.ToString()=="ArrayStart")
													{
														while(r.Read() && r.Token.ToString() != "ArrayEnd")
														{
															if(r.Token.ToString()=="ObjectStart")
															{
																// Each array element gets its own PB_SessionScore,
																// filled from score and from the nested user object.
																PB_SessionScore tempSessScore = new PB_SessionScore();
																while(r.Read() && r.Token.ToString() != "ObjectEnd")
																{
																	if(r.Token.ToString() == "PropertyName")
																	{
																		if(r.Value.ToString() == "score")
																		{
																			// score converts any non-null value through its
																			// text; the xp, hp and rp keys that follow are only
																			// read past.
																			r.Read();
																			if(r.Value != null)
																				tempSessScore.score = System.Convert.ToSingle(r.Value.ToString());
																			}
																		else if(r.Value.ToString() == "xp")
																		{	
																			r.Read();
																		}
																		else if(r.Value.ToString() == "hp")
																		{	
																			r.Read();
																		}
																		else if(r.Value.ToString() == "rp")
																		{	
																			r.Read();
																		}
																		else if(r.Value.ToString() == "user")	
																		{	
																			// The user inside a session score carries its
																			// identity keys directly, without the attribs
																			// wrapper that round_scores uses.
																			r.Read();
																			if(r.Token.ToString()=="ObjectStart")
																			{
																				while(r.Read() && r.Token.ToString() != "ObjectEnd")
																				{
																					if(r.Token.ToString() == "PropertyName")
																					{
																						if(r.Value.ToString() == "first_name")
																						{	
																							r.Read();
																							if(r.Token.ToString()=="String" && r.Value != null)
																								tempSessScore.first_name = r.Value.ToString();
																							}
																						else if(r.Value.ToString() == "last_name")
																						{	
																							r.Read();
																							if(r.Token.ToString()=="String" && r.Value != null)
																								tempSessScore.last_name = r.Value.ToString();
																						}
																						else if(r.Value.ToString() == "deviceid")
																						{	
																							r.Read();
																							if(r.Token.ToString()=="String" && r.Value != null)
																								tempSessScore.deviceId = r.Value.ToString();
																						}
																						else if(r.Value.ToString() == "fbid")
																						{	
																							r.Read();
																							if(r.Token.ToString()=="String" && r.Value != null)
																								tempSessScore.fbId = r.Value.ToString();
																						}
																						else if(r.Value.ToString() == "email")
																						{	
																							r.Read();
																							if(r.Token.ToString()=="String" && r.Value != null)
																								tempSessScore.email = r.Value.ToString();
																						}
																						else if(r.Value.ToString() == "district")
																						{	
																							r.Read();
																							if(r.Token.ToString()=="String" && r.Value != null)
																								tempSessScore.district = r.Value.ToString();
																						}
																					}
																				}
																				if(tempSessScore != null)
																				{
																					// setMode runs after the score's user object closes,
																					// so the identity values it works from are complete
																					// before matching.
																					tempSessScore.setMode();
																				}
																			}
																		}																		
																	}
																}
																// Matching needs both session users; an entry parsed
																// while either slot is still empty is discarded.
																if(tempSession != null && tempSession.user_1 != null && tempSession.user_2 != null && tempSessScore != null )
																{
																	
																	// A user matches when any one of userId, fbId or
																	// deviceId is non-null on both sides and equal; C#
																	// string == compares text. For example user_1.fbId
																	// "42" and an entry fbId "42" copy the entry into
																	// user_1 even if their deviceIds differ.
																	if( (tempSession.user_1.userId != null && tempSessScore.userId != null 		  && tempSession.user_1.userId == tempSessScore.userId) ||
																		(tempSession.user_1.fbId != null && tempSessScore.fbId != null			  && tempSession.user_1.fbId   == tempSessScore.fbId)   ||
																		(tempSession.user_1.deviceId != null && tempSessScore.deviceId != null	  && tempSession.user_1.deviceId == tempSessScore.deviceId))
																	{
																		tempSession.user_1.copyUser(tempSessScore);
																	}
																	
																	// This test is not an else of the one above, so an
																	// entry whose ids match both users is copied into
																	// both.
																	if( (tempSession.user_2.userId != null && tempSessScore.userId != null 		  && tempSession.user_2.userId == tempSessScore.userId) ||
																		(tempSession.user_2.fbId != null && tempSessScore.fbId != null			  && tempSession.user_2.fbId   == tempSessScore.fbId)   ||
																		(tempSession.user_2.deviceId != null && tempSessScore.deviceId != null	  && tempSession.user_2.deviceId == tempSessScore.deviceId))
																	{
																		tempSession.user_2.copyUser(tempSessScore);	
																	}
																}
																tempSessScore = null;
															}
														}	
													}
												}															
												else if(r.Value.ToString()=="round_scores")
												{	
													// round_scores holds up to two entries per session,
													// one for each player, read into tempRoundScore_1
													// and tempRoundScore_2 in array order.
													r.Read();
													if(r.Token.ToString()=="ArrayStart")
													{	
														// Declared inside the branch, so each session's
														// round_scores starts with both slots empty.
														PB_RoundScore tempRoundScore_1 = null;
														PB_RoundScore tempRoundScore_2 = null;														
														while(r.Read() && r.Token.ToString() != "ArrayEnd")
														{
															if(r.Token.ToString()=="ObjectStart")
															{	
																PB_RoundScore tempRoundScore = null;
																if(tempRoundScore_1 == null)
																{
																	tempRoundScore_1 = new PB_RoundScore();
																	tempRoundScore = tempRoundScore_1;
																}
																else if(tempRoundScore_2 == null)
																{
																	tempRoundScore_2 = new PB_RoundScore();
																	tempRoundScore = tempRoundScore_2;
																}
																while(r.Read() && r.Token.ToString() != "ObjectEnd")
																{
																	if(r.Token.ToString() == "PropertyName")
																	{
																		// extra.custom keeps every key as text in the round
																		// score's custom table; other keys of extra are
																		// passed over.
																		if(r.Value.ToString()=="extra")
																		{	
																			r.Read();
																			if(r.Token.ToString()=="ObjectStart")
																			{
																				while(r.Read() && r.Token.ToString() != "ObjectEnd")
																				{
																					if(r.Token.ToString() == "PropertyName" &&  r.Value.ToString()=="custom")
																					{
																						r.Read();
																						if(r.Token.ToString()=="ObjectStart")
																						{
																							while(r.Read() && r.Token.ToString() != "ObjectEnd")
																							{
																								if(r.Token.ToString() == "PropertyName")
																								{
																									string key = r.Value.ToString();
																									r.Read();
																									if(r.Value != null)
																									{
																										if(tempRoundScore.custom == null)
																											tempRoundScore.custom = new Hashtable();
																										// Add throws ArgumentException on a key repeated
																										// within one custom object.
																										tempRoundScore.custom.Add(key,r.Value.ToString());
																									}
																								}
																							}
																						}
																					}
																				}
																			}
																		}
																		else if(r.Value.ToString()=="user")
																		{	
																			// Unlike session_scores, the round score's identity
																			// sits under user.attribs, and unknown attribs keys
																			// go to the round score's extras.
																			r.Read();
																			if(r.Token.ToString()=="ObjectStart")
																			{
																				while(r.Read() && r.Token.ToString() != "ObjectEnd")
																				{
																					if(r.Token.ToString() == "PropertyName" && r.Value.ToString()=="attribs")
																					{
																						r.Read();
																						if(r.Token.ToString()=="ObjectStart")
																						{
																							while(r.Read() && r.Token.ToString() != "ObjectEnd")
																							{
																								if(r.Token.ToString() == "PropertyName")
																								{
																									if(r.Value.ToString() == "first_name")
																									{	
																										r.Read();
																										if(r.Token.ToString()=="String" && r.Value != null)
																											tempRoundScore.first_name = r.Value.ToString();
																									}
																									else if(r.Value.ToString() == "last_name")
																									{	
																										r.Read();
																										if(r.Token.ToString()=="String" && r.Value != null)
																											tempRoundScore.last_name = r.Value.ToString();
																									}
																									else if(r.Value.ToString() == "deviceid")
																									{	
																										r.Read();
																										if(r.Token.ToString()=="String" && r.Value != null)
																											tempRoundScore.deviceId = r.Value.ToString();
																									}
																									else if(r.Value.ToString() == "fbid")
																									{	
																										r.Read();
																										if(r.Token.ToString()=="String" && r.Value != null)
																											tempRoundScore.fbId = r.Value.ToString();
																									}
																									else if(r.Value.ToString() == "email")
																									{	
																										r.Read();
																										if(r.Token.ToString()=="String" && r.Value != null)
																											tempRoundScore.email = r.Value.ToString();
																									}
																									else if(r.Value.ToString() == "district")
																									{	
																										r.Read();
																										if(r.Token.ToString()=="String" && r.Value != null)
																											tempRoundScore.district = r.Value.ToString();
																									}
																									else
																									{
																										string key  = r.Value.ToString();
																										r.Read();
																										if(r.Value != null)
																										{
																											if(tempRoundScore.extras == null)
																												tempRoundScore.extras = new Hashtable();
																											tempRoundScore.extras.Add(key,r.Value.ToString());
																										}
																									}
																								}
																							}
																							if(tempRoundScore != null)
																							{
																								// setMode runs after the attribs object closes, so
																								// the matching that follows the array sees completed
																								// identity values.
																								tempRoundScore.setMode();
																							}
																						}
																					}
																				}
																			}
																		}
																		else if(r.Value.ToString()== "xp")
																		{	
																			// xp, hp and score convert any non-null value
																			// through its text; rp is only read past.
																			r.Read();
																			if(r.Value != null)
																				tempRoundScore.xp = System.Convert.ToSingle(r.Value.ToString());
																		}
																		else if(r.Value.ToString()== "hp")
																		{	
																			r.Read();
																			if(r.Value != null)
																				tempRoundScore.hp = System.Convert.ToSingle(r.Value.ToString());
																		}
																		else if(r.Value.ToString()== "rp")
																		{	
																			r.Read();
																		}
																		else if(r.Value.ToString()== "score")
																		{	
																			r.Read();
																			if(r.Value != null)
																				tempRoundScore.score = System.Convert.ToSingle(r.Value.ToString());
																		}
																		else if(r.Value.ToString()== "bet")
																		{	
																			// bet.amount is converted with Convert.ToInt32 from
																			// its text, so it has to be a whole number within
																			// Int32 range or the conversion throws.
																			r.Read();
																			if(r.Token.ToString()=="ObjectStart")
																			{
																				while(r.Read() && r.Token.ToString() != "ObjectEnd")
																				{
																					if(r.Token.ToString() == "PropertyName" &&  r.Value.ToString()=="amount")
																					{
																						r.Read();
																						if(r.Value != null)
																							tempRoundScore.bet_amount = System.Convert.ToInt32(r.Value.ToString());
																					}
																				}
																			}
																		}																												
																	}
																}
															}
														}	
														// Matching runs only once the whole array has ended,
														// so users must appear before round_scores within
														// the session object for any round score to be
														// copied.
														if(tempSession != null)
														{

															if(tempRoundScore_1 != null)
															{
																// The else if gives each round score to at most one
																// user, trying user_1 first, unlike session_scores
																// where both tests run. Example: entry 1 with
																// deviceId "d1" equal to user_2.deviceId and no
																// match on user_1 is copied into user_2 only.
																if(tempSession.user_1 != null &&
																	( (tempSession.user_1.userId != null && tempRoundScore_1.userId != null  && tempSession.user_1.userId == tempRoundScore_1.userId) ||
																	(tempSession.user_1.fbId != null && tempRoundScore_1.fbId != null 	   && tempSession.user_1.fbId == tempRoundScore_1.fbId) ||
																	(tempSession.user_1.deviceId != null && tempRoundScore_1.deviceId != null && tempSession.user_1.deviceId == tempRoundScore_1.deviceId)))
																{
																	tempSession.user_1.copyUser(tempRoundScore_1);
																}
																else if(tempSession.user_2 != null &&
																	( (tempSession.user_2.userId != null && tempRoundScore_1.userId != null  && tempSession.user_2.userId == tempRoundScore_1.userId) ||
																	(tempSession.user_2.fbId != null && tempRoundScore_1.fbId != null 	   && tempSession.user_2.fbId == tempRoundScore_1.fbId) ||
																	(tempSession.user_2.deviceId != null && tempRoundScore_1.deviceId != null && tempSession.user_2.deviceId == tempRoundScore_1.deviceId)))
																{
																	tempSession.user_2.copyUser(tempRoundScore_1);
																}
																// The slot is cleared once its copy is made; these
																// are locals of the branch, so this only drops the
																// reference.
																tempRoundScore_1 = null;
															}
															if(tempRoundScore_2 != null)
															{
																if(tempSession.user_1 != null &&
																	( (tempSession.user_1.userId != null && tempRoundScore_2.userId != null  && tempSession.user_1.userId == tempRoundScore_2.userId) ||
																	(tempSession.user_1.fbId != null && tempRoundScore_2.fbId != null 	   && tempSession.user_1.fbId == tempRoundScore_2.fbId) ||
																	(tempSession.user_1.deviceId != null && tempRoundScore_2.deviceId != null && tempSession.user_1.deviceId == tempRoundScore_2.deviceId)))
																{
																	tempSession.user_1.copyUser(tempRoundScore_2);
																}
																else if(tempSession.user_2 != null &&
																	( (tempSession.user_2.userId != null && tempRoundScore_2.userId != null  && tempSession.user_2.userId == tempRoundScore_2.userId) ||
																	(tempSession.user_2.fbId != null && tempRoundScore_2.fbId != null 	   && tempSession.user_2.fbId == tempRoundScore_2.fbId) ||
																	(tempSession.user_2.deviceId != null && tempRoundScore_2.deviceId != null && tempSession.user_2.deviceId == tempRoundScore_2.deviceId)))
																{
																	tempSession.user_2.copyUser(tempRoundScore_2);
																}
																tempRoundScore_2 = null;
															}
														}
													}
												}
											}
										}
										// A session is added to the profile only when both users
										// were parsed; sessions with one user or none are dropped
										// together with their scores.
										if(tempSession != null && tempSession.user_1 != null && tempSession.user_2 != null)
										{
											// The profile is created here too, as by the other
											// sections, so active_sessions may come first.
											if(tempKeyProfile == null)
												tempKeyProfile = new PB_Profile();
											// The list is created with the first kept session, so
											// a profile with no complete session keeps
											// active_sessions null rather than an empty list.
											if(tempKeyProfile.active_sessions == null)
												tempKeyProfile.active_sessions = new System.Collections.Generic.List<PB_Session>();
											tempKeyProfile.active_sessions.Add(tempSession);	
										}
										else
										{
											tempSession = null;
										}
									}
								}
							}
						}
					}
				}
				// An error table set from status wins; otherwise the profile is returned, or null
				// when no section created it.
				if(data == null)
					data = tempKeyProfile;
				break;
			case PlayblazerRequest.PB_LIST_PROFILES:
				// Profile listing uses the same flat walk, over an array of profile objects found
				// under the profiles key.
				LitJson.JsonReader r2 = new LitJson.JsonReader(jsonString);
				bool bFoundError2 = false;
				
				// The list starts empty, so a successful reply without profiles returns an empty
				// list rather than null.
				System.Collections.Generic.List<PB_Profile> tempProfileList = new System.Collections.Generic.List<PB_Profile>();
				
				while(!bFoundError2 && r2.Read())
				{
					if(r2.Token.ToString() == "PropertyName")
					{
						
						if(r2.Value.ToString() == "status")
						{
							Hashtable ht = getStatusErrorResponse(r2);
							if(ht!=null)
							{
								bFoundError2 = true;
								data = ht;
							}
						}
						else if(r2.Value.ToString() == "profiles")
						{
							r2.Read();
							if(r2.Token.ToString()=="ArrayStart")
							{
								while(r2.Read() && r2.Token.ToString() != "ArrayEnd")
								{
									if(r2.Token.ToString()=="ObjectStart")
									{
										// A profile is made by the first recognised key of the
										// element; an element holding only other keys adds nothing
										// to the list.
										PB_Profile tempProfile = null;
										while(r2.Read() && r2.Token.ToString() != "ObjectEnd")
										{
											if(r2.Token.ToString() == "PropertyName")
											{
												if(r2.Value.ToString() == "attribs")
												{
													// Here the profile is created before the value is
													// checked, so attribs with a non-object value still
													// yields a profile with no fields set.
													if(tempProfile == null)
														tempProfile = new PB_Profile();
													r2.Read();
													if(r2.Token.ToString()=="ObjectStart")
													{
														while(r2.Read() && r2.Token.ToString() != "ObjectEnd")
														{
															if(r2.Token.ToString() == "PropertyName")
															{
																if(r2.Value.ToString()=="first_name")
																{
																	r2.Read();
																	if(r2.Token.ToString()=="String" && r2.Value != null)
																		tempProfile.first_name = r2.Value.ToString();
																}
																else if(r2.Value.ToString()=="last_name")
																{
																	r2.Read();
																	if(r2.Token.ToString()=="String" && r2.Value != null)
																		tempProfile.last_name = r2.Value.ToString();
																}
																else if(r2.Value.ToString()=="deviceid")
																{
																	r2.Read();
																	if(r2.Token.ToString()=="String" && r2.Value != null)
																		tempProfile.deviceId = r2.Value.ToString();
																}
																else if(r2.Value.ToString()=="fbid")
																{
																	r2.Read();
																	if(r2.Token.ToString()=="String" && r2.Value != null)
																		tempProfile.fbId = r2.Value.ToString();
																}
																else if(r2.Value.ToString()=="email")
																{
																	r2.Read();
																	if(r2.Token.ToString()=="String" && r2.Value != null)
																	{
																		if(tempProfile.userId == null)
																		{
																		}
																	}
																}
																else if(r2.Value.ToString()=="picture_url")
																{
																	r2.Read();
																	if(r2.Token.ToString()=="String" && r2.Value != null)
																	{
																		if(tempProfile == null)
																			tempProfile = new PB_Profile();
																		tempProfile.icon_url = r2.Value.ToString();
																	}
																}
																else if(r2.Value.ToString()=="timer_id")
																{
																	// timer_id has its own branch only in this list form
																	// of attribs; in the single-profile case the same
																	// key falls into extras.
																	r2.Read();
																	if(r2.Token.ToString()=="String" && r2.Value != null)
																		tempProfile.timer_id = r2.Value.ToString();
																}
																else if(r2.Value.ToString()=="district")
																{
																	r2.Read();
																	if(r2.Token.ToString()=="String" && r2.Value != null)
																		tempProfile.district = r2.Value.ToString();
																}
																else
																{
																	string key  = r2.Value.ToString();
																	r2.Read();
																	if(r2.Value != null)
																	{
																		if(tempProfile.extras == null)
																			tempProfile.extras = new Hashtable();
																		// Unknown keys go to extras as text, with the same
																		// ArgumentException on a key repeated inside one
																		// attribs object.
																		tempProfile.extras.Add(key,r2.Value.ToString());
																	}
																}
															}
														}
														if(tempProfile != null)
														{
															// setMode is called once the attribs object ends,
															// whether or not any identity key was present in it.
															tempProfile.setMode();
														}
													}
												}
												else if(r2.Value.ToString()=="profile_scores")
												{
													// profile_scores also creates the profile before its
													// value is read.
													if(tempProfile == null)
														tempProfile = new PB_Profile();
													
													r2.Read();
													if(r2.Token.ToString()=="ObjectStart")
													{
														while(r2.Read() && r2.Token.ToString() != "ObjectEnd")
														{
															if(r2.Token.ToString() == "PropertyName")
															{
																if(r2.Value.ToString()=="level")
																{
																	r2.Read();
																	if(r2.Token.ToString()=="Int" && r2.Value != null)
																		tempProfile.level = System.Convert.ToInt32(r2.Value.ToString());
																}
																else if(r2.Value.ToString()=="played")
																{
																	r2.Read();
																	if(r2.Token.ToString()=="Int" && r2.Value != null)
																		tempProfile.played = System.Convert.ToInt32(r2.Value.ToString());
																}
																else if(r2.Value.ToString()=="wins")
																{
																	r2.Read();
																	if(r2.Token.ToString()=="Int" && r2.Value != null)
																		tempProfile.wins = System.Convert.ToInt32(r2.Value.ToString());
																}
																else if(r2.Value.ToString()=="losses")
																{
																	r2.Read();
																	if(r2.Token.ToString()=="Int" && r2.Value != null)
																		tempProfile.losses = System.Convert.ToInt32(r2.Value.ToString());
																}
																else if(r2.Value.ToString()=="xp")
																{
																	r2.Read();
																	if(r2.Value != null)
																		tempProfile.xp = System.Convert.ToSingle(r2.Value.ToString());
																}
																else if(r2.Value.ToString()=="hp")
																{
																	r2.Read();
																	if(r2.Value != null)
																		tempProfile.hp = System.Convert.ToSingle(r2.Value.ToString());
																}
																else if(r2.Value.ToString()=="rp")
																{
																	r2.Read();
																	if(r2.Value != null)
																		tempProfile.rp = System.Convert.ToSingle(r2.Value.ToString());
																}
																else if(r2.Value.ToString()=="level_completion")
																{
																	r2.Read();
																	if(r2.Value != null)
																		tempProfile.level_completion = System.Convert.ToSingle(r2.Value.ToString());
																}
															}
														}
													}
												}
												else if(r2.Value.ToString() == "wallet" )
												{
													r2.Read();
													if(r2.Token.ToString()=="ObjectStart")
													{
														while(r2.Read() && r2.Token.ToString() != "ObjectEnd")
														{
															if(r2.Token.ToString() == "PropertyName" && r2.Value.ToString() == "currency" )
															{
																r2.Read();
																if(r2.Value != null)
																{
																	if(tempProfile == null)
																		tempProfile = new PB_Profile();
																	// The wallet creates the profile only when a
																	// non-null currency value is present, converting its
																	// text to float.
																	tempProfile.currency = System.Convert.ToSingle(r2.Value.ToString());
																}
															}
														}
													}
												}	
												else if(r2.Value.ToString() == "picture_url" )
												{
													r2.Read();
													if(r2.Token.ToString()=="String" && r2.Value != null)
													{
														if(tempProfile == null)
															tempProfile = new PB_Profile();
														tempProfile.icon_url = r2.Value.ToString();
													}
												}
												else if(r2.Value.ToString() == "login_status" )
												{
													r2.Read();
													if(r2.Token.ToString()=="String" && r2.Value != null)
													{
														if(tempProfile == null)
															tempProfile = new PB_Profile();
														tempProfile.login_status = r2.Value.ToString();
													}
												}
											}
										}
										// The profile is added only after its element's ObjectEnd,
										// so every section of that element is already in it.
										if(tempProfile != null)
											tempProfileList.Add(tempProfile);
									}
								}
							}
						}
					}
				}
				// An error table wins; otherwise the possibly empty list is returned.
				if(data == null)
					data = tempProfileList;
				break;
			case PlayblazerRequest.PB_SET_FB_TOKEN:
				// Status-only reply, handled by getCommonResponse.
				data =  getCommonResponse(jsonString);
				break;
			case PlayblazerRequest.PB_UPDATE_PROFILE:
				// Profile update reads only the status and the returned attribs; score, wallet and
				// picture sections have no branch in this case.
				LitJson.JsonReader r3 = new LitJson.JsonReader(jsonString);
				bool bFoundError3 = false;
				
				PB_Profile tempProfile3 = null;
				
				while(!bFoundError3 && r3.Read())
				{
					if(r3.Token.ToString() == "PropertyName")
					{
						
						if(r3.Value.ToString() == "status")
						{
							Hashtable ht = getStatusErrorResponse(r3);
							if(ht!=null)
							{
								bFoundError3 = true;
								data = ht;
							}
							else
							{
								// A successful status creates an empty profile, so this case
								// returns a profile object even when no attribs follow.
								if(tempProfile3 == null)
									tempProfile3 = new PB_Profile();
							}
						}
						else if(r3.Value.ToString() == "attribs")
						{
							// attribs is read as in the profile case, though fewer keys have their
							// own branch.
							r3.Read();
							if(r3.Token.ToString()=="ObjectStart")
							{
								if(tempProfile3 == null)
									tempProfile3 = new PB_Profile();
								while(r3.Read() && r3.Token.ToString() != "ObjectEnd")
								{
									if(r3.Token.ToString() == "PropertyName")
									{
										if(r3.Value.ToString()=="first_name")
										{
											r3.Read();
											if(r3.Token.ToString()=="String" && r3.Value != null)
												tempProfile3.first_name = r3.Value.ToString();
										}
										else if(r3.Value.ToString()=="last_name")
										{
											r3.Read();
											if(r3.Token.ToString()=="String" && r3.Value != null)
												tempProfile3.last_name = r3.Value.ToString();
										}
										else if(r3.Value.ToString()=="deviceid")
										{
											r3.Read();
											if(r3.Token.ToString()=="String" && r3.Value != null)
												tempProfile3.deviceId = r3.Value.ToString();
										}
										else if(r3.Value.ToString()=="fbid")
										{
											r3.Read();
											if(r3.Token.ToString()=="String" && r3.Value != null)
												tempProfile3.fbId = r3.Value.ToString();
										}
										else if(r3.Value.ToString()=="email")
										{
											r3.Read();
											if(r3.Token.ToString()=="String" && r3.Value != null)
											{
												if(tempProfile3.userId == null)
												{
												}
											}
										}
										else if(r3.Value.ToString()=="district")
										{
											r3.Read();
											if(r3.Token.ToString()=="String" && r3.Value != null)
												tempProfile3.district = r3.Value.ToString();
										}
										else
										{
											// picture_url and timer_id have no branch here, so
											// they end up in extras as text with the other unknown
											// keys.
											string key  = r3.Value.ToString();
											r3.Read();
											if(r3.Value != null)
											{
												if(tempProfile3.extras == null)
													tempProfile3.extras = new Hashtable();
												tempProfile3.extras.Add(key,r3.Value.ToString());
											}
										}
									}
								}
								if(tempProfile3  != null)
								{
									// setMode runs after all attribs keys of the update reply are
									// in.
									tempProfile3.setMode();
								}
							}
						}
					}
				}
				// The error table wins; otherwise the profile, or null if there was neither an ok
				// status nor attribs.
				if(data == null)
					data = tempProfile3;
				break;
			case PlayblazerRequest.PB_SET_USER_LOGIN:
				// Login and logout replies are handled by getCommonResponse like the other
				// status-only requests.
				data = getCommonResponse(jsonString);
				break;
			case PlayblazerRequest.PB_SET_USER_LOGOUT:
				data = getCommonResponse(jsonString);
				break;
			case PlayblazerRequest.PB_GET_NOTIFICATIONS:
				// Notifications are read from notifications.msgs, where each message object
				// carries either a msg kind followed by a custom object, or an event object; each
				// finished item is handed to pb_notifications.
				LitJson.JsonReader r8 = new LitJson.JsonReader(jsonString);
				bool bFoundError8 = false;
				
				// The container is made up front and gathers challenges, replies, gifts, gift
				// requests, level changes, closed session ids and league ids as they are parsed.
				PB_Notifications pb_notifications = new PB_Notifications();
				
				while(!bFoundError8 && r8.Read())
				{
					if(r8.Token.ToString() == "PropertyName")
					{
						
						if(r8.Value.ToString() == "status")
						{
							Hashtable ht = getStatusErrorResponse(r8);
							if(ht!=null)
							{
								bFoundError8 = true;
								data = ht;
							}
						}
						else if(r8.Value.ToString() == "notifications")
						{
							r8.Read();
							if(r8.Token.ToString()=="ObjectStart")
							{
								// The error flag is tested here too, so a count of zero or less
								// can stop this loop as well as the outer one.
								while(!bFoundError8 && (r8.Read() && r8.Token.ToString() != "ObjectEnd"))
								{
									if(r8.Token.ToString() == "PropertyName")
									{
										if(r8.Value.ToString() == "count")
										{
											r8.Read();
											if(r8.Token.ToString()=="Int" && r8.Value != null && r8.Value != null)
											{
												// count has to be an Int token; a positive count
												// lets parsing go on to msgs.
												int count = System.Convert.ToInt32(r8.Value.ToString());
												// A count of 0 or less sets the flag, marks the
												// container NONE and breaks out of this loop; the
												// assignment after the notifications block still
												// returns the container. Example: count 0 gives a
												// PB_Notifications of type NONE with no items.
												if(count <= 0 )
												{																	
													bFoundError8 = true;
													PlayblazerManager.PB_DebugLog("PB_Notifications count := " + count );
													pb_notifications.setType(PB_Notifications.PB_NotificationsType.NONE);
													break;
												}
											}
											
										}
										else if(r8.Value.ToString() == "msgs")
										{
											// msgs is an array of message objects, each parsed on
											// its own.
											r8.Read();
											if(r8.Token.ToString()=="ArrayStart")
											{
												while(r8.Read() && r8.Token.ToString() != "ArrayEnd")
												{
													if(r8.Token.ToString()=="ObjectStart")
													{
														// challenge and reply belong to one message; only
														// the one matching the msg kind is made.
														PB_NewChallenge challenge = null;
														PB_ChallengeReply reply = null;
														
														while(r8.Read() && r8.Token.ToString() != "ObjectEnd")
														{
															if(r8.Token.ToString() == "PropertyName")
															{
																if(r8.Value.ToString()=="msg")
																{
																	// msg must be a string naming the kind, compared
																	// with new_challenge and challenge_reply below.
																	r8.Read();
																	if(r8.Token.ToString()=="String" && r8.Value != null)
																	{
																		if(r8.Value.ToString()=="new_challenge")
																		{
																			if(challenge == null)
																				challenge = new PB_NewChallenge();
																			// After the kind, the very next token must be the
																			// custom key, so custom is expected to follow msg
																			// directly in the message object; any other key in
																			// between leaves the challenge without its fields.
																			r8.Read();
																			if(r8.Token.ToString()=="PropertyName" && r8.Value.ToString()=="custom")
																			{
																				r8.Read();
																				if(r8.Token.ToString()=="ObjectStart")
																				{		
																					while(r8.Read() && r8.Token.ToString() != "ObjectEnd")
																					{
																						// The token kind and the Value text are both taken
																						// before the value is read, because the next Read
																						// replaces them.
																						string tokenKind = r8.Token.ToString();
																						string key = r8.Value.ToString();
																						// Key names that are null or empty are skipped.
																						if(tokenKind == "PropertyName" && key != null && key != string.Empty)
																						{
																							r8.Read();
																							// Each named key is checked together with its
																							// value's token, so a key whose value has another
																							// type falls through to the final else and lands in
																							// custom.
																							if(key == "states" && r8.Token.ToString()=="ObjectStart")
																							{
																								while(r8.Read() && r8.Token.ToString() != "ObjectEnd")
																								{
																									if(r8.Token.ToString() == "PropertyName")
																									{
																										// you and oppn under states are the two players'
																										// state strings, kept only as String tokens.
																										if(r8.Value.ToString()== "you")
																										{
																											r8.Read();
																											if(r8.Token.ToString()=="String" && r8.Value != null)
																												challenge.yourState = r8.Value.ToString();
																										}
																										else if(r8.Value.ToString()=="oppn")
																										{
																											r8.Read();
																											if(r8.Token.ToString()=="String" && r8.Value != null)
																												challenge.oppnState = r8.Value.ToString();
																										}
																									}
																								}
																							}
																							else if(key=="sess_scores" && r8.Token.ToString()=="ObjectStart")
																							{
																								while(r8.Read() && r8.Token.ToString() != "ObjectEnd")
																								{
																									if(r8.Token.ToString() == "PropertyName")
																									{
																										if(r8.Value.ToString()== "you")
																										{
																											r8.Read();
																											// Session scores are whole numbers converted from
																											// the value's text with Convert.ToInt32, so a
																											// fractional value throws.
																											if(r8.Value != null)
																												challenge.yourSessScore = System.Convert.ToInt32(r8.Value.ToString());
																											}
																										else if(r8.Value.ToString()=="oppn")
																										{
																											r8.Read();
																											if(r8.Value != null)
																												challenge.oppnSessScore = System.Convert.ToInt32(r8.Value.ToString());
																										}
																									}
																								}
																							}
																							else if(key=="from" && r8.Token.ToString()=="ObjectStart")
																							{
																								// from is created only when a from object arrives.
																								if(challenge.from == null)
																									challenge.from = new PB_User();
																								while(r8.Read() && r8.Token.ToString() != "ObjectEnd")
																								{
																									if(r8.Token.ToString() == "PropertyName")
																									{
																										// mode and id are stored as sent; they are
																										// normalised after the challenge's custom object
																										// closes.
																										if(r8.Value.ToString()=="mode")
																										{
																											r8.Read();
																											if(r8.Token.ToString()=="String" && r8.Value != null)
																												challenge.from.mode = r8.Value.ToString();
																										}
																										else if(r8.Value.ToString()=="id")
																										{
																											r8.Read();
																											if(r8.Token.ToString()=="String" && r8.Value != null)
																												challenge.from.userId = r8.Value.ToString();
																										}
																										else if(r8.Value.ToString()=="first_name")
																										{
																											r8.Read();
																											if(r8.Token.ToString()=="String" && r8.Value != null)
																												challenge.from.first_name = r8.Value.ToString();
																										}
																										else if(r8.Value.ToString()=="last_name")
																										{
																											r8.Read();
																											if(r8.Token.ToString()=="String" && r8.Value != null)
																												challenge.from.last_name = r8.Value.ToString();
																										}
																										else if(r8.Value.ToString()=="picture_url")
																										{
																											r8.Read();
																											if(r8.Token.ToString()=="String" && r8.Value != null)
																												challenge.from.icon_url = r8.Value.ToString();
																										}
																										else if(r8.Value.ToString()=="district")
																										{
																											r8.Read();
																											if(r8.Token.ToString()=="String" && r8.Value != null)
																												challenge.from.district = r8.Value.ToString();
																										}
																										else if(r8.Value.ToString()=="profile_scores")
																										{
																											r8.Read();
																											if(r8.Token.ToString()=="ObjectStart")
																											{
																												while(r8.Read() && r8.Token.ToString() != "ObjectEnd")
																												{
																													if(r8.Token.ToString() == "PropertyName")
																													{
																														// Under from.profile_scores, rp, xp and hp become
																														// floats, while level, wins, losses and played go
																														// through Convert.ToInt32 without a token check, so
																														// a fractional value throws; level_completion is
																														// read past.
																														if(r8.Value.ToString()=="rp")
																														{
																															r8.Read();
																															if(r8.Value != null)
																																challenge.from.rp = System.Convert.ToSingle(r8.Value.ToString());
																														}
																														else if(r8.Value.ToString()=="xp")
																														{
																															r8.Read();
																															if(r8.Value != null)
																																challenge.from.xp = System.Convert.ToSingle(r8.Value.ToString());
																														}
																														else if(r8.Value.ToString()=="hp")
																														{
																															r8.Read();
																															if(r8.Value != null)
																																challenge.from.hp = System.Convert.ToSingle(r8.Value.ToString());
																														}
																														else if(r8.Value.ToString()=="level")
																														{
																															r8.Read();
																															if(r8.Value != null)
																																challenge.from.level = System.Convert.ToInt32(r8.Value.ToString());
																														}
																														else if(r8.Value.ToString()=="wins")
																														{
																															r8.Read();
																															if(r8.Value != null)
																																challenge.from.wins = System.Convert.ToInt32(r8.Value.ToString());
																														}
																														else if(r8.Value.ToString()=="losses")
																														{
																															r8.Read();
																															if(r8.Value != null)
																																challenge.from.losses = System.Convert.ToInt32(r8.Value.ToString());
																														}
																														else if(r8.Value.ToString()=="played")
																														{
																															r8.Read();
																															if(r8.Value != null)
																																challenge.from.played = System.Convert.ToInt32(r8.Value.ToString());
																														}
																														else if(r8.Value.ToString()=="level_completion")
																														{
																															r8.Read();
																														}
																													}
																												}
																											}
																										}																										
																									}
																								}
																							}
																							else if(key=="wallet" && r8.Token.ToString()=="ObjectStart")
																							{
																								// The wallet object is consumed so the custom loop
																								// stays on keys.
																								while(r8.Read() && r8.Token.ToString() != "ObjectEnd")
																								{
																									if(r8.Token.ToString() == "PropertyName" && r8.Value.ToString()=="currency")
																									{
																										r8.Read();
																										if(r8.Value != null)
																										{
																										}
																									}
																								}
																							}
																							else if(key=="bet" && r8.Token.ToString()=="ObjectStart")
																							{
																								while(r8.Read() && r8.Token.ToString() != "ObjectEnd")
																								{
																									if(r8.Token.ToString() == "PropertyName" && r8.Value.ToString()=="amount")
																									{
																										r8.Read();
																										// bet.amount becomes the challenge's bet_amount
																										// through Convert.ToInt32.
																										if(r8.Value != null)
																											challenge.bet_amount = System.Convert.ToInt32(r8.Value.ToString());
																									}
																								}
																							}
																							else if(key=="time_str" && r8.Token.ToString()=="String")
																							{
																								// time_str is taken only when its value is a String
																								// token; otherwise the key falls through to custom.
																								if(r8.Value != null)
																									challenge.timeStr = r8.Value.ToString();
																							}
																							else if(key=="timestamp")
																							{
																								// timestamp has no token check; its text goes
																								// through Convert.ToInt64, so a fractional value
																								// throws.
																								if(r8.Value != null)
																									challenge.timeStamp = System.Convert.ToInt64(r8.Value.ToString());
																								}
																							else if(key=="sessid" && r8.Token.ToString()=="String")
																							{
																								if(r8.Value != null)
																									challenge.sessId = r8.Value.ToString();
																							}
																							else if(key=="score")
																							{
																								// A plain score under custom is stored as the
																								// opponent's score, converted to float.
																								if(r8.Value != null)
																									challenge.oppnScore = System.Convert.ToSingle(r8.Value.ToString());
																								}
																							else
																							{
																								// Every other key, and any named key whose value
																								// type did not match, is kept as text in custom; Add
																								// throws on a key repeated in the same custom
																								// object.
																								if(r8.Value != null)
																								{
																									if(challenge.custom == null)
																										challenge.custom = new Hashtable();
																									challenge.custom.Add(key,r8.Value.ToString());
																								}
																							}																							
																						}																						
																					}
																				}	
																			}
																			if(challenge != null)
																			{
																				// Normalisation needs both mode and id. The
																				// lowercased mode containing fb sets mode to fb and
																				// copies id into fbId; otherwise containing guest
																				// sets mode to guest and copies id into deviceId.
																				// Example: mode FB_USER, id 77 gives mode fb, fbId
																				// 77; other modes stay as sent.
																				if(challenge.from != null && challenge.from.mode != null && challenge.from.userId != null)
																				{
																					string checkMode = challenge.from.mode.ToLower();
																					if(checkMode.Contains("fb"))
																					{
																						challenge.from.mode = "fb";
																						challenge.from.fbId = challenge.from.userId;
																					}
																					else if(checkMode.Contains("guest"))
																					{
																						challenge.from.mode = "guest";
																						challenge.from.deviceId = challenge.from.userId;
																					}
																				}
																				// bLocalCheck is false, so the challenge is added
																				// exactly when a sessid was read from custom.
																				bool bLocalCheck = false;
																				if( challenge.sessId != null && !bLocalCheck)
																				{
																					pb_notifications.addNewChallenge(challenge);
																				}
																			}
																		}
																		else if(r8.Value.ToString()=="challenge_reply")
																		{
																			// A challenge_reply message uses the same layout as
																			// a new challenge, with a score object, result, and
																			// bet totals and earnings besides.
																			if(reply == null)
																				reply = new PB_ChallengeReply();
																			r8.Read();
																			if(r8.Token.ToString()=="PropertyName" && r8.Value.ToString()=="custom")
																			{
																				r8.Read();
																				if(r8.Token.ToString()=="ObjectStart")
																				{		
																					while(r8.Read() && r8.Token.ToString() != "ObjectEnd")
																					{
																						string tokenKind = r8.Token.ToString();
																						string key = r8.Value.ToString();
																						if(tokenKind == "PropertyName" && key != null && key != string.Empty)
																						{
																							r8.Read();
																							// sess_scores, states, score and from mirror the
																							// challenge branch but write to the reply; score
																							// here is an object of you and oppn floats rather
																							// than a single value.
																							if(key=="sess_scores" && r8.Token.ToString()=="ObjectStart")
																							{
																								while(r8.Read() && r8.Token.ToString() != "ObjectEnd")
																								{
																									if(r8.Token.ToString() == "PropertyName")
																									{
																										if(r8.Value.ToString()== "you")
																										{
																											r8.Read();
																											if(r8.Value != null)
																												reply.yourSessScore = System.Convert.ToInt32(r8.Value.ToString());
																											}
																										else if(r8.Value.ToString()=="oppn")
																										{
																											r8.Read();
																											if(r8.Value != null)
																												reply.oppnSessScore = System.Convert.ToInt32(r8.Value.ToString());
																										}
																									}
																								}
																							}
																							else if(key == "states" && r8.Token.ToString()=="ObjectStart")
																							{
																								while(r8.Read() && r8.Token.ToString() != "ObjectEnd")
																								{
																									if(r8.Token.ToString() == "PropertyName")
																									{
																										if(r8.Value.ToString()== "you")
																										{
																											r8.Read();
																											if(r8.Token.ToString()=="String" && r8.Value != null)
																												reply.yourState = r8.Value.ToString();
																										}
																										else if(r8.Value.ToString()=="oppn")
																										{
																											r8.Read();
																											if(r8.Token.ToString()=="String" && r8.Value != null)
																												reply.oppnState = r8.Value.ToString();
																										}
																									}
																								}
																							}
																							else if(key == "score" && r8.Token.ToString()=="ObjectStart")
																							{
																								while(r8.Read() && r8.Token.ToString() != "ObjectEnd")
																								{
																									if(r8.Token.ToString() == "PropertyName")
																									{
																										if(r8.Value.ToString()== "you")
																										{
																											r8.Read();
																											if(r8.Value != null)
																												reply.yourScore = System.Convert.ToSingle(r8.Value.ToString());
																											}
																										else if(r8.Value.ToString()=="oppn")
																										{
																											r8.Read();
																											if(r8.Value != null)
																												reply.oppnScore = System.Convert.ToSingle(r8.Value.ToString());
																										}
																									}
																								}
																							}
																							else if(key=="from" && r8.Token.ToString()=="ObjectStart")
																							{
																								// from is made only when a from object arrives, as
																								// for challenges, and no mode normalisation is
																								// applied to the reply's sender afterwards.
																								if(reply.from == null)
																									reply.from = new PB_User();
																								while(r8.Read() && r8.Token.ToString() != "ObjectEnd")
																								{
																									if(r8.Token.ToString() == "PropertyName")
																									{
																										if(r8.Value.ToString()=="mode")
																										{
																											r8.Read();
																											if(r8.Token.ToString()=="String" && r8.Value != null)
																												reply.from.mode = r8.Value.ToString();
																										}
																										else if(r8.Value.ToString()=="id")
																										{
																											r8.Read();
																											if(r8.Token.ToString()=="String" && r8.Value != null)
																												reply.from.userId = r8.Value.ToString();
																										}
																										else if(r8.Value.ToString()=="first_name")
																										{
																											r8.Read();
																											if(r8.Token.ToString()=="String" && r8.Value != null)
																												reply.from.first_name = r8.Value.ToString();
																										}
																										else if(r8.Value.ToString()=="last_name")
																										{
																											r8.Read();
																											if(r8.Token.ToString()=="String" && r8.Value != null)
																												reply.from.last_name = r8.Value.ToString();
																										}
																										else if(r8.Value.ToString()=="picture_url")
																										{
																											r8.Read();
																											if(r8.Token.ToString()=="String" && r8.Value != null)
																												reply.from.icon_url = r8.Value.ToString();
																										}
																										else if(r8.Value.ToString()=="district")
																										{
																											r8.Read();
																											if(r8.Token.ToString()=="String" && r8.Value != null)
																												reply.from.district = r8.Value.ToString();
																										}
																										else if(r8.Value.ToString()=="profile_scores")
																										{
																											r8.Read();
																											if(r8.Token.ToString()=="ObjectStart")
																											{
																												while(r8.Read() && r8.Token.ToString() != "ObjectEnd")
																												{
																													if(r8.Token.ToString() == "PropertyName")
																													{
																														if(r8.Value.ToString()=="rp")
																														{
																															r8.Read();
																															if(r8.Value != null)
																																reply.from.rp = System.Convert.ToSingle(r8.Value.ToString());
																														}
																														else if(r8.Value.ToString()=="xp")
																														{
																															r8.Read();
																															if(r8.Value != null)
																																reply.from.xp = System.Convert.ToSingle(r8.Value.ToString());
																														}
																														else if(r8.Value.ToString()=="hp")
																														{
																															r8.Read();
																															if(r8.Value != null)
																																reply.from.hp = System.Convert.ToSingle(r8.Value.ToString());
																														}
																														else if(r8.Value.ToString()=="level")
																														{
																															r8.Read();
																															if(r8.Value != null)
																																reply.from.level = System.Convert.ToInt32(r8.Value.ToString());
																														}
																														else if(r8.Value.ToString()=="wins")
																														{
																															r8.Read();
																															if(r8.Value != null)
																																reply.from.wins = System.Convert.ToInt32(r8.Value.ToString());
																														}
																														else if(r8.Value.ToString()=="losses")
																														{
																															r8.Read();
																															if(r8.Value != null)
																																reply.from.losses = System.Convert.ToInt32(r8.Value.ToString());
																														}
																														else if(r8.Value.ToString()=="played")
																														{
																															r8.Read();
																															if(r8.Value != null)
																																reply.from.played = System.Convert.ToInt32(r8.Value.ToString());
																														}
																														else if(r8.Value.ToString()=="level_completion")
																														{
																															r8.Read();
																														}
																													}
																												}
																											}
																										}																										
																									}
																								}
																							}
																							else if(key=="wallet" && r8.Token.ToString()=="ObjectStart")
																							{
																								while(r8.Read() && r8.Token.ToString() != "ObjectEnd")
																								{
																									if(r8.Token.ToString() == "PropertyName" && r8.Value.ToString()=="currency")
																									{
																										r8.Read();
																										if(r8.Value != null)
																										{
																										}
																									}
																								}
																							}
																							else if(key=="bet" && r8.Token.ToString()=="ObjectStart")
																							{
																								while(r8.Read() && r8.Token.ToString() != "ObjectEnd")
																								{
																									if(r8.Token.ToString() == "PropertyName")
																									{
																										// The reply's bet object may carry amount and
																										// total_bet_amount as whole numbers and earnings as
																										// a float.
																										if(r8.Value.ToString()=="amount")
																										{
																											r8.Read();
																											if(r8.Value != null)
																												reply.bet_amount = System.Convert.ToInt32(r8.Value.ToString());
																										}
																										else if(r8.Value.ToString()=="total_bet_amount")
																										{
																											r8.Read();
																											if(r8.Value != null)
																												reply.total_bet_amount = System.Convert.ToInt32(r8.Value.ToString());
																										}
																										else if(r8.Value.ToString()=="earnings")
																										{
																											r8.Read();
																											if(r8.Value != null)
																												reply.earnings = System.Convert.ToSingle(r8.Value.ToString());
																										}																											
																									}
																								}
																							}
																							else if(key=="time_str" && r8.Token.ToString()=="String")
																							{
																								if(r8.Value != null)
																									reply.timeStr = r8.Value.ToString();
																							}
																							else if(key=="timestamp")
																							{
																								if(r8.Value != null)
																									reply.timeStamp = System.Convert.ToInt64(r8.Value.ToString());
																							}
																							else if(key=="sessid" && r8.Token.ToString()=="String")
																							{
																								if(r8.Value != null)
																									reply.sessId = r8.Value.ToString();
																							}
																							else if(key=="result" && r8.Token.ToString()=="String")
																							{
																								// result is stored only when it is a String token;
																								// otherwise the key goes to custom.
																								if(r8.Value != null)
																									reply.result = r8.Value.ToString();
																							}
																							else
																							{
																								// Remaining keys are kept as text in the reply's
																								// custom table, with the same throw on a repeated
																								// key.
																								if(r8.Value != null)
																								{
																									if(reply.custom == null)
																										reply.custom = new Hashtable();
																									reply.custom.Add(key,r8.Value.ToString());
																								}
																							}																							
																						}																						
																					}
																				}	
																			}
																			if(reply != null)
																			{
																				// As for challenges, the reply is added exactly when
																				// sessid was read.
																				bool bLocalCheck = false;
																				if( reply.sessId != null && !bLocalCheck)
																				{
																					pb_notifications.addChallengeReply(reply);
																				}
																			}
																		}
																		else if(r8.Value.ToString()=="level_changed")
																		{
																		}
																		else if(r8.Value.ToString()=="gift_requested")
																		{
																		}
																		else if(r8.Value.ToString()=="gift_received")
																		{
																		}
																		else if(r8.Value.ToString()=="timer")
																		{
																		}
																		else if(r8.Value.ToString()=="session_closed")
																		{
																		}
																		else if(r8.Value.ToString()=="league_completed")
																		{
																		}
																	}
																}
																else if(r8.Value.ToString()=="event")
																{
																	// An event message holds an object with type and a
																	// nested event object. type must come before the
																	// nested event, because the flag it sets decides
																	// which keys are read; if event came first, no flag
																	// is set and its keys are passed over.
																	r8.Read();
																	if(r8.Token.ToString()=="ObjectStart")
																	{
																		// Flags and objects are per event, so one event's
																		// kind cannot carry into the next message.
																		bool bIsTimer = false;
																		bool bIsSessClosed = false;
																		bool bIsLeagueCompleted = false;
																		bool bIsGiftRequested = false;
																		bool bIsGiftReceived = false;
																		bool bIsLevelChanged = false;
																		PB_Gift gift = null;
																		PB_GiftRequest giftReq = null;
																		PB_LevelChanged levelChanged = null;
																		
																		while(r8.Read() && r8.Token.ToString() != "ObjectEnd")
																		{
																			if(r8.Token.ToString() == "PropertyName")
																			{
																				if(r8.Value.ToString()=="type")
																				{
																					r8.Read();
																					if(r8.Token.ToString()=="String" && r8.Value != null)
																					{
																						if(r8.Value.ToString()=="timer")
																						{
																							bIsTimer = true;
																						}
																						else if(r8.Value.ToString()=="session_closed")
																						{
																							bIsSessClosed = true;
																						}
																						else if(r8.Value.ToString()=="league_completed")
																						{
																							bIsLeagueCompleted =  true;
																						}
																						else if(r8.Value.ToString()=="gift_requested")
																						{
																							// Gift and level-change objects are created as soon
																							// as their type is seen, before their fields arrive
																							// in the nested event.
																							bIsGiftRequested = true;
																							giftReq = new PB_GiftRequest();
																						}
																						else if(r8.Value.ToString()=="gift_received")
																						{
																							bIsGiftReceived =  true;
																							gift = new PB_Gift();
																						}
																						else if(r8.Value.ToString()=="level_changed")
																						{
																							bIsLevelChanged = true;		
																							levelChanged = new PB_LevelChanged();
																						}
																					}
																				}
																				else if(r8.Value.ToString()=="event")
																				{
																					r8.Read();
																					if(r8.Token.ToString()=="ObjectStart")
																					{
																						while(r8.Read() && r8.Token.ToString() != "ObjectEnd")
																						{
																							if(r8.Token.ToString() == "PropertyName")
																							{
																								// Only the branch for the flag set by type reads
																								// keys; the timer branch reads its values past
																								// without storing them.
																								if(bIsTimer)
																								{
																									if(r8.Value.ToString()=="timer_id")
																									{
																										r8.Read();
																										if(r8.Token.ToString()=="String" && r8.Value != null)
																										{}
																									}
																									else if(r8.Value.ToString()=="status")
																									{
																										r8.Read();
																										if(r8.Token.ToString()=="String" && r8.Value != null)
																										{}
																									}
																									else if(r8.Value.ToString()=="timer_type")
																									{
																										r8.Read();
																										if(r8.Token.ToString()=="String" && r8.Value != null)
																										{}
																									}
																									else if(r8.Value.ToString()=="at_time")
																									{
																										r8.Read();
																										if(r8.Value != null)
																										{}
																									}
																								}
																								else if(bIsSessClosed)
																								{
																									// For session_closed the session id is handed to the
																									// container as soon as it is read, rather than after
																									// the event ends.
																									if(r8.Value.ToString()=="sessid")
																									{
																										r8.Read();
																										if(r8.Token.ToString()=="String" && r8.Value != null)
																										{
																											string sessId = r8.Value.ToString();
																											pb_notifications.addSessionsDeleted(sessId);
																										}
																									}
																									else if(r8.Value.ToString()=="by_user")
																									{
																										// by_user is consumed key by key; its names and ids
																										// are read past.
																										r8.Read();
																										if(r8.Token.ToString()=="ObjectStart")
																										{
																											while(r8.Read() && r8.Token.ToString() != "ObjectEnd")
																											{
																												if(r8.Token.ToString() == "PropertyName")
																												{
																													if(r8.Value.ToString()=="first_name")
																													{
																														r8.Read();
																														if(r8.Token.ToString()=="String" && r8.Value != null)
																														{}
																													}
																													else if(r8.Value.ToString()=="last_name")
																													{
																														r8.Read();
																														if(r8.Token.ToString()=="String" && r8.Value != null)
																														{}
																													}
																													else if(r8.Value.ToString()=="fbid")
																													{
																														r8.Read();
																														if(r8.Token.ToString()=="String" && r8.Value != null)
																														{}
																													}
																													else if(r8.Value.ToString()=="district")
																													{
																														r8.Read();
																														if(r8.Token.ToString()=="String" && r8.Value != null)
																														{}
																													}
																												}
																											}
																										}
																									}
																									else if(r8.Value.ToString()=="time")
																									{
																										r8.Read();
																										if(r8.Value != null)
																										{}
																									}
																									else if(r8.Value.ToString()=="time_str")
																									{
																										r8.Read();
																										if(r8.Value != null)
																										{}
																									}
																								}
																								else if(bIsLeagueCompleted)
																								{
																									// A league_completed event passes its league id to
																									// the container immediately; its time fields are
																									// read past.
																									if(r8.Value.ToString() == "league_id")
																									{
																										r8.Read();
																										if(r8.Value != null)
																										{
																											int leagueId = System.Convert.ToInt32(r8.Value.ToString());
																											//save the leagueId
																											pb_notifications.addWeeklyLeague(leagueId);
																										}
																									}
																									else if(r8.Value.ToString() == "start_time")
																									{
																										r8.Read();
																										if(r8.Token.ToString()=="String" && r8.Value != null)
																										{}
																									}
																									else if(r8.Value.ToString() == "end_time")
																									{
																										r8.Read();
																										if(r8.Token.ToString()=="String" && r8.Value != null)
																										{}
																									}
																									else if(r8.Value.ToString() == "start_time_timestamp")
																									{
																										r8.Read();
																										if(r8.Value != null)
																										{}
																									}
																									else if(r8.Value.ToString() == "end_time_timestamp")
																									{
																										r8.Read();
																										if(r8.Value != null)
																										{}
																									}
																								}
																								else if(bIsGiftRequested)
																								{
																									if(giftReq == null)
																										giftReq = new PB_GiftRequest();
																									// extra.gift names the requested gift; every other
																									// extra key is kept as text in the request's custom
																									// table.
																									if(r8.Value.ToString()=="extra")
																									{
																										r8.Read();
																										if(r8.Token.ToString()=="ObjectStart")
																										{
																											while(r8.Read() && r8.Token.ToString() != "ObjectEnd")
																											{
																												if(r8.Token.ToString() == "PropertyName")
																												{
																													if(r8.Value.ToString()=="gift")
																													{
																														r8.Read();
																														if(r8.Value != null)
																														{
																															giftReq.gift = r8.Value.ToString();
																														}
																													}
																													else 
																													{
																														//save additional key pair values in custom data....
																														string key = r8.Value.ToString();
																														r8.Read();
																														if(r8.Value != null)
																														{
																															if(giftReq.custom == null)
																																giftReq.custom = new Hashtable();
																															giftReq.custom.Add(key,r8.Value.ToString());
																														}
																													}
																												}
																											}
																										}
																									}
																									else if(r8.Value.ToString()=="from")
																									{
																										r8.Read();
																										if(r8.Token.ToString()=="ObjectStart")
																										{
																											while(r8.Read() && r8.Token.ToString() != "ObjectEnd")
																											{
																												if(r8.Token.ToString() == "PropertyName")
																												{
																													// Under from, only attribs is stored: identity keys
																													// go onto giftReq and unknown ones into its extra
																													// table, while mode and id beside attribs are read
																													// past.
																													if(r8.Value.ToString() == "attribs")
																													{
																														r8.Read();
																														if(r8.Token.ToString()=="ObjectStart")
																														{
																															while(r8.Read() && r8.Token.ToString() != "ObjectEnd")
																															{
																																if(r8.Token.ToString() == "PropertyName")
																																{
																																	if(r8.Value.ToString()=="email")
																																	{
																																		r8.Read();
																																		if(r8.Token.ToString()=="String" && r8.Value != null)
																																		{}
																																	}
																																	else if(r8.Value.ToString()=="deviceid")
																																	{
																																		r8.Read();
																																		if(r8.Token.ToString()=="String" && r8.Value != null)
																																		{
																																			giftReq.deviceId = r8.Value.ToString();	
																																		}
																																	}
																																	else if(r8.Value.ToString()=="fbid")
																																	{
																																		r8.Read();
																																		if(r8.Token.ToString()=="String" && r8.Value != null)
																																		{
																																			giftReq.fbId = r8.Value.ToString();	
																																		}
																																	}
																																	else if(r8.Value.ToString()=="first_name")
																																	{
																																		r8.Read();
																																		if(r8.Token.ToString()=="String" && r8.Value != null)
																																		{
																																			giftReq.first_name = r8.Value.ToString();	
																																		}
																																	}
																																	else if(r8.Value.ToString()=="last_name")
																																	{
																																		r8.Read();
																																		if(r8.Token.ToString()=="String" && r8.Value != null)
																																		{
																																			giftReq.last_name = r8.Value.ToString();	
																																		}
																																	}
																																	else if(r8.Value.ToString()=="picture_url")
																																	{
																																		r8.Read();
																																		if(r8.Token.ToString()=="String" && r8.Value != null)
																																		{
																																			giftReq.icon_url = r8.Value.ToString();	
																																		}
																																	}
																																	else if(r8.Value.ToString()=="district")
																																	{
																																		r8.Read();
																																		if(r8.Token.ToString()=="String" && r8.Value != null)
																																		{
																																			giftReq.district = r8.Value.ToString();	
																																		}
																																	}
																																	else
																																	{
																																		//save additional key pair values in extra data....
																																		string key = r8.Value.ToString();
																																		r8.Read();
																																		if(r8.Value != null)
																																		{
																																			if(giftReq.extra == null)
																																				giftReq.extra = new Hashtable();
																																			giftReq.extra.Add(key,r8.Value.ToString());
																																		}																		
																																	}																																
																																}
																															}
																															if(giftReq != null)
																															{
																																// setMode runs once the sender's attribs end, after
																																// the identity keys are in.
																																giftReq.setMode();
																															}	
																														}
																													}
																													else if(r8.Value.ToString()=="mode")
																													{
																														r8.Read();
																														if(r8.Token.ToString()=="String" && r8.Value != null)
																														{}
																													}
																													else if(r8.Value.ToString()=="id")
																													{
																														r8.Read();
																														if(r8.Token.ToString()=="String" && r8.Value != null)
																														{}
																													}
																												}
																											}
																										}
																									}
																									else if(r8.Value.ToString()=="req_id")
																									{
																										r8.Read();
																										if(r8.Token.ToString()=="String" && r8.Value != null)
																										{
																											// req_id becomes the request's giftId.
																											giftReq.giftId = r8.Value.ToString();	
																										}
																									}
																									else if(r8.Value.ToString()=="expiry_time")
																									{
																										r8.Read();
																										if(r8.Token.ToString()=="ObjectStart")
																										{
																											// expiry_time holds a timestamp converted with
																											// Convert.ToInt64 and a time_str kept as text.
																											while(r8.Read() && r8.Token.ToString() != "ObjectEnd")
																											{
																												if(r8.Token.ToString() == "PropertyName")
																												{
																													if(r8.Value.ToString()=="timestamp")
																													{
																														r8.Read();
																														if(r8.Value != null)
																														{
																															giftReq.expiry_timestamp = System.Convert.ToInt64(r8.Value.ToString());
																														}
																													}
																													else if(r8.Value.ToString()=="time_str")
																													{
																														r8.Read();
																														if(r8.Value != null)
																														{
																															giftReq.expiry_time_str = r8.Value.ToString();
																														}
																													}
																												}
																											}
																										}
																									}																								
																								}
																								else if(bIsGiftReceived)
																								{
																									// A received gift is parsed like a gift request,
																									// without an expiry_time section.
																									if(gift == null)
																										gift = new PB_Gift();
																									if(r8.Value.ToString()=="extra")
																									{
																										r8.Read();
																										if(r8.Token.ToString()=="ObjectStart")
																										{
																											while(r8.Read() && r8.Token.ToString() != "ObjectEnd")
																											{
																												if(r8.Token.ToString() == "PropertyName")
																												{
																													if(r8.Value.ToString()=="gift")
																													{
																														r8.Read();
																														if(r8.Value != null)
																														{
																															gift.gift = r8.Value.ToString();
																														}
																													}
																													else 
																													{
																														//save additional key pair values in custom data....
																														string key = r8.Value.ToString();
																														r8.Read();
																														if(r8.Value != null)
																														{
																															if(gift.custom == null)
																																gift.custom = new Hashtable();
																															gift.custom.Add(key,r8.Value.ToString());
																														}																				
																													}
																												}
																											}
																										}
																									}
																									else if(r8.Value.ToString()=="from")
																									{
																										r8.Read();
																										if(r8.Token.ToString()=="ObjectStart")
																										{
																											while(r8.Read() && r8.Token.ToString() != "ObjectEnd")
																											{
																												if(r8.Token.ToString() == "PropertyName")
																												{
																													if(r8.Value.ToString() == "attribs")
																													{
																														r8.Read();
																														if(r8.Token.ToString()=="ObjectStart")
																														{
																															while(r8.Read() && r8.Token.ToString() != "ObjectEnd")
																															{
																																if(r8.Token.ToString() == "PropertyName")
																																{
																																	if(r8.Value.ToString()=="email")
																																	{
																																		r8.Read();
																																		if(r8.Token.ToString()=="String" && r8.Value != null)
																																		{}
																																	}
																																	else if(r8.Value.ToString()=="deviceid")
																																	{
																																		r8.Read();
																																		if(r8.Token.ToString()=="String" && r8.Value != null)
																																		{
																																			gift.deviceId = r8.Value.ToString();	
																																		}
																																	}
																																	else if(r8.Value.ToString()=="fbid")
																																	{
																																		r8.Read();
																																		if(r8.Token.ToString()=="String" && r8.Value != null)
																																		{
																																			gift.fbId = r8.Value.ToString();	
																																		}
																																	}
																																	else if(r8.Value.ToString()=="first_name")
																																	{
																																		r8.Read();
																																		if(r8.Token.ToString()=="String" && r8.Value != null)
																																		{
																																			gift.first_name = r8.Value.ToString();	
																																		}
																																	}
																																	else if(r8.Value.ToString()=="last_name")
																																	{
																																		r8.Read();
																																		if(r8.Token.ToString()=="String" && r8.Value != null)
																																		{
																																			gift.last_name = r8.Value.ToString();	
																																		}
																																	}
																																	else if(r8.Value.ToString()=="picture_url")
																																	{
																																		r8.Read();
																																		if(r8.Token.ToString()=="String" && r8.Value != null)
																																		{
																																			gift.icon_url = r8.Value.ToString();	
																																		}
																																	}
																																	else if(r8.Value.ToString()=="district")
																																	{
																																		r8.Read();
																																		if(r8.Token.ToString()=="String" && r8.Value != null)
																																		{
																																			gift.district = r8.Value.ToString();	
																																		}
																																	}
																																	else
																																	{
																																		//save additional key pair values in extra data....
																																		string key = r8.Value.ToString();
																																		r8.Read();
																																		if(r8.Value != null)
																																		{
																																			if(gift.extra == null)
																																				gift.extra = new Hashtable();
																																			gift.extra.Add(key,r8.Value.ToString());
																																		}																		
																																	}																														
																																}
																															}	
																															if(gift != null)
																															{
																																gift.setMode();
																															}
																														}
																													}
																													else if(r8.Value.ToString()=="mode")
																													{
																														r8.Read();
																														if(r8.Token.ToString()=="String" && r8.Value != null)
																														{}
																													}
																													else if(r8.Value.ToString()=="id")
																													{
																														r8.Read();
																														if(r8.Token.ToString()=="String" && r8.Value != null)
																														{}
																													}
																												}
																											}
																										}
																									}
																									else if(r8.Value.ToString()=="req_id")
																									{
																										r8.Read();
																										if(r8.Token.ToString()=="String" && r8.Value != null)
																										{
																											// req_id becomes the received gift's giftId.
																											gift.giftId = r8.Value.ToString();	
																										}
																									}
																								}
																								else if(bIsLevelChanged)
																								{
																									if(levelChanged == null)
																										levelChanged = new PB_LevelChanged();
																									// level_changed fields are profile_scores, copied
																									// into a PB_ProfileScore, plus whole-number level
																									// fields and float hp fields.
																									if(r8.Value.ToString()=="profile_scores")
																									{
																										r8.Read();
																										if(r8.Token.ToString()=="ObjectStart")
																										{
																											// profileScore exists only when a profile_scores
																											// object arrives, and the check after the nested
																											// event requires it, so a level change without
																											// profile_scores is not reported.
																											if(levelChanged.profileScore == null)
																												levelChanged.profileScore = new PB_ProfileScore();
																											while(r8.Read() && r8.Token.ToString() != "ObjectEnd")
																											{
																												if(r8.Token.ToString() == "PropertyName")
																												{
																													if(r8.Value.ToString()=="rp")
																													{
																														r8.Read();
																														if(r8.Value != null)
																															levelChanged.profileScore.rp = System.Convert.ToSingle(r8.Value.ToString());
																													}
																													else if(r8.Value.ToString()=="xp")
																													{
																														r8.Read();
																														if(r8.Value != null)
																															levelChanged.profileScore.xp = System.Convert.ToSingle(r8.Value.ToString());
																													}
																													else if(r8.Value.ToString()=="hp")
																													{
																														r8.Read();
																														if(r8.Value != null)
																															levelChanged.profileScore.hp = System.Convert.ToSingle(r8.Value.ToString());
																													}
																													else if(r8.Value.ToString()=="level")
																													{
																														r8.Read();
																														if(r8.Value != null)
																															levelChanged.profileScore.level = System.Convert.ToInt32(r8.Value.ToString());
																													}
																													else if(r8.Value.ToString()=="wins")
																													{
																														r8.Read();
																														if(r8.Value != null)
																															levelChanged.profileScore.wins = System.Convert.ToInt32(r8.Value.ToString());
																													}
																													else if(r8.Value.ToString()=="losses")
																													{
																														r8.Read();
																														if(r8.Value != null)
																															levelChanged.profileScore.losses = System.Convert.ToInt32(r8.Value.ToString());
																													}
																													else if(r8.Value.ToString()=="played")
																													{
																														r8.Read();
																														if(r8.Value != null)
																															levelChanged.profileScore.played = System.Convert.ToInt32(r8.Value.ToString());
																													}
																													else if(r8.Value.ToString()=="level_completion")
																													{
																														r8.Read();
																														if(r8.Value != null)
																															levelChanged.profileScore.level_completion = System.Convert.ToSingle(r8.Value.ToString());
																													}
																												}
																											}
																										}
																									}
																									else if(r8.Value.ToString()=="timestamp")
																									{
																										// timestamp goes through Convert.ToInt64, new_hp,
																										// prev_hp and hp_difference through
																										// Convert.ToSingle, and the level fields through
																										// Convert.ToInt32.
																										r8.Read();
																										if(r8.Value != null)
																											levelChanged.timestamp = System.Convert.ToInt64(r8.Value.ToString());
																									}
																									else if(r8.Value.ToString()=="new_hp")
																									{
																										r8.Read();
																										if(r8.Value != null)
																											levelChanged.new_hp = System.Convert.ToSingle(r8.Value.ToString());
																									}
																									else if(r8.Value.ToString()=="prev_hp")
																									{
																										r8.Read();
																										if(r8.Value != null)
																											levelChanged.prev_hp = System.Convert.ToSingle(r8.Value.ToString());
																									}
																									else if(r8.Value.ToString()=="hp_difference")
																									{
																										r8.Read();
																										if(r8.Value != null)
																											levelChanged.hp_difference = System.Convert.ToSingle(r8.Value.ToString());
																									}
																									else if(r8.Value.ToString()=="new_level")
																									{
																										r8.Read();
																										if(r8.Value != null)
																											levelChanged.new_level = System.Convert.ToInt32(r8.Value.ToString());
																									}
																									else if(r8.Value.ToString()=="prev_level")
																									{
																										r8.Read();
																										if(r8.Value != null)
																											levelChanged.prev_level = System.Convert.ToInt32(r8.Value.ToString());
																									}
																									else if(r8.Value.ToString()=="level_difference")
																									{
																										r8.Read();
																										if(r8.Value != null)
																											levelChanged.level_difference = System.Convert.ToInt32(r8.Value.ToString());
																									}
																									else if(r8.Value.ToString()=="time_str")
																									{
																										r8.Read();
																										if(r8.Value != null)
																										{}
																									}
																								}																							
																							}
																						}		
																					}
																					// Items are handed over when the nested event object
																					// closes; each flag is then cleared so a second
																					// event key in the same event object cannot add the
																					// same item again.
																					if(bIsLevelChanged && levelChanged != null && levelChanged.profileScore != null)
																					{
																						pb_notifications.addLevelChanged(levelChanged);
																						bIsLevelChanged = false;
																					}
																					if(bIsGiftRequested && giftReq != null)
																					{
																						// A console line is written through Unity's
																						// Debug.Log each time a gift request is added.
																						UnityEngine.Debug.Log("MILO gift notification Found of type Gift Request");
																						pb_notifications.addGiftRequest(giftReq);
																						bIsGiftRequested = false;
																					}
																					if(bIsGiftReceived && gift != null)
																					{
																						UnityEngine.Debug.Log("MILO gift notification Found of type Gift Response");
																						pb_notifications.addGift(gift);
																						bIsGiftReceived = false;
																					}
																				}
																				else if(r8.Value.ToString()=="custom")
																				{
																					// The event's custom object is consumed without
																					// storing anything.
																					r8.Read();
																					if(r8.Token.ToString()=="ObjectStart")
																					{
																						while(r8.Read() && r8.Token.ToString() != "ObjectEnd")
																						{
																						}
																					}
																				}
																			}
																		}
																	}
																}
															}
														}
													}
												}
											}
										}
									}

								}
							}	
							// The container becomes the result once the notifications key has been
							// handled, whatever its value, so a reply without that key returns
							// null. A status error found afterwards still replaces it, since the
							// error assignment is unconditional.
							if(data == null)
								data =pb_notifications;
						}
					}
				}
		
				break;
			case PlayblazerRequest.PB_GET_FRIEND_LIST:
				// The friend list is read from friends, an array of friend objects.
				LitJson.JsonReader r9 = new LitJson.JsonReader(jsonString);
				bool bFoundError9 = false;
				
				// The list is assigned as the result only inside the friends branch, so a reply
				// without friends returns null while an empty friends array returns an empty list.
				System.Collections.Generic.List<PB_Friend> fList = new System.Collections.Generic.List<PB_Friend>();
				
				while(!bFoundError9 && r9.Read())
				{
					if(r9.Token.ToString() == "PropertyName")
					{
						
						if(r9.Value.ToString() == "status")
						{
							Hashtable ht = getStatusErrorResponse(r9);
							if(ht!=null)
							{
								bFoundError9 = true;
								data = ht;
							}
						}
						else if(r9.Value.ToString() == "friends")
						{
							r9.Read();
							if(r9.Token.ToString()=="ArrayStart")
							{
								while(r9.Read() && r9.Token.ToString() != "ArrayEnd")
								{
									if(r9.Token.ToString() == "ObjectStart")
									{
										PB_Friend tempFriend = null;
										while(r9.Read() && r9.Token.ToString() != "ObjectEnd")
										{
											if(r9.Token.ToString() == "PropertyName")
											{
												if(r9.Value.ToString()=="status")
												{
													// Every recognised key creates the friend lazily, so
													// an element made only of unknown keys adds nothing.
													if(tempFriend == null)
														tempFriend = new PB_Friend();
													r9.Read();
													if(r9.Token.ToString()=="String" && r9.Value != null)
														tempFriend.status = r9.Value.ToString();
												}
												else if(r9.Value.ToString()=="picture")
												{
													if(tempFriend == null)
														tempFriend = new PB_Friend();
													r9.Read();
													if(r9.Token.ToString()=="ObjectStart")
													{
														while(r9.Read() && r9.Token.ToString() != "ObjectEnd")
														{
															// The picture is nested as picture.data, where url
															// and is_silhouette are found.
															if(r9.Token.ToString() == "PropertyName" && r9.Value.ToString()=="data")
															{
																r9.Read();
																if(r9.Token.ToString()=="ObjectStart")
																{
																	while(r9.Read() && r9.Token.ToString() != "ObjectEnd")
																	{
																		if(r9.Token.ToString() == "PropertyName")
																		{
																			if(r9.Value.ToString()=="url")
																			{
																				r9.Read();
																				if(r9.Token.ToString()=="String" && r9.Value != null)
																					tempFriend.icon_url = r9.Value.ToString();
																			}
																			else if(r9.Value.ToString()=="is_silhouette")
																			{
																				r9.Read();
																				// is_silhouette is taken only from a Boolean token. Its
																				// text is "True" or "False", which Convert.ToBoolean
																				// parses.
																				if(r9.Token.ToString()=="Boolean" && r9.Value != null)
																					tempFriend.is_silhouette = System.Convert.ToBoolean(r9.Value.ToString());
																			}																			
																		}
																	}
																}
															}
														}
													}
												}
												else if(r9.Value.ToString()=="first_name")
												{
													if(tempFriend == null)
														tempFriend = new PB_Friend();
													r9.Read();
													if(r9.Token.ToString()=="String" && r9.Value != null)
														tempFriend.first_name = r9.Value.ToString();
												}
												else if(r9.Value.ToString()=="last_name")
												{
													if(tempFriend == null)
														tempFriend = new PB_Friend();
													r9.Read();
													if(r9.Token.ToString()=="String" && r9.Value != null)
														tempFriend.last_name = r9.Value.ToString();
												}
												else if(r9.Value.ToString()=="name")
												{
													if(tempFriend == null)
														tempFriend = new PB_Friend();
													// name also fills first_name; if both name and
													// first_name appear, the later one in the text is
													// kept.
													r9.Read();
													if(r9.Token.ToString()=="String" && r9.Value != null)
														tempFriend.first_name = r9.Value.ToString();
												}
												else if(r9.Value.ToString()=="deviceid")
												{
													if(tempFriend == null)
														tempFriend = new PB_Friend();
													r9.Read();
													if(r9.Token.ToString()=="String" && r9.Value != null)
														tempFriend.deviceId = r9.Value.ToString();
												}
												else if(r9.Value.ToString()=="id")
												{
													if(tempFriend == null)
														tempFriend = new PB_Friend();
													r9.Read();
													// The friend's id is stored as fbId.
													if(r9.Token.ToString()=="String" && r9.Value != null)
														tempFriend.fbId = r9.Value.ToString();
												}
												else if(r9.Value.ToString()=="district")
												{
													if(tempFriend == null)
														tempFriend = new PB_Friend();
													r9.Read();
													if(r9.Token.ToString()=="String" && r9.Value != null)
														tempFriend.district = r9.Value.ToString();
												}
											}
										}
										if(tempFriend != null)
										{
											// setMode runs before the friend is added, after all
											// its keys have been read.
											tempFriend.setMode();
											fList.Add(tempFriend);
										}										
									}
								}
							}
							if(data == null)
								data = fList;
						}
					}
				}
				break;
			case PlayblazerRequest.PB_GET_RANDOM_PROFILES:
				// Random profiles are read from random.data, an array of profile objects with
				// identity keys at the element's top level rather than under attribs.
				LitJson.JsonReader r10 = new LitJson.JsonReader(jsonString);
				
				// The list is created when random.data turns out to be an array.
				System.Collections.Generic.List<PB_Profile> profileList = null;
				
				bool bFoundError10 = false;
				
				while(!bFoundError10 && r10.Read())
				{
					if(r10.Token.ToString() == "PropertyName")
					{
						
						if(r10.Value.ToString() == "status")
						{
							Hashtable ht = getStatusErrorResponse(r10);
							if(ht!=null)
							{
								bFoundError10 = true;
								data = ht;
							}
						}
						else if(r10.Value.ToString() == "random")
						{
							// This compares the same value that the enclosing test matched, so
							// bIsRandom is always true here.
							bool bIsRandom = r10.Value.ToString() == "random";
							r10.Read();
							if(r10.Token.ToString()=="ObjectStart")
							{
								while(r10.Read() && r10.Token.ToString() != "ObjectEnd")
								{
									if(r10.Token.ToString() == "PropertyName" && r10.Value.ToString()=="data")
									{	
										r10.Read();
										if(r10.Token.ToString()=="ArrayStart")
										{
											if(profileList == null)
												profileList = new System.Collections.Generic.List<PB_Profile>();
											while(r10.Read() && r10.Token.ToString() != "ArrayEnd")
											{
												if(r10.Token.ToString()=="ObjectStart")
												{
													PB_Profile tempProfile = new PB_Profile();
													while(r10.Read() && r10.Token.ToString() != "ObjectEnd")
													{
														if(r10.Token.ToString() == "PropertyName")
														{
															// status inside a profile element is that player's
															// login status; the inner loop consumes it, so the
															// outer status check never sees it.
															if(r10.Value.ToString()=="status")
															{
																r10.Read();
																if(r10.Token.ToString()=="String" && r10.Value != null)
																	tempProfile.login_status = r10.Value.ToString();
															}
															else if(r10.Value.ToString()=="profile_scores")
															{
																r10.Read();
																if(r10.Token.ToString()=="ObjectStart")
																{
																	while(r10.Read() && r10.Token.ToString() != "ObjectEnd")
																	{
																		if(r10.Token.ToString() == "PropertyName")
																		{
																			if(r10.Value.ToString()=="level")
																			{
																				r10.Read();
																				if(r10.Token.ToString()=="Int" && r10.Value != null)
																					tempProfile.level = System.Convert.ToInt32(r10.Value.ToString());
																			}
																			else if(r10.Value.ToString()=="played")
																			{
																				r10.Read();
																				if(r10.Token.ToString()=="Int" && r10.Value != null)
																					tempProfile.played = System.Convert.ToInt32(r10.Value.ToString());
																			}	
																			else if(r10.Value.ToString()=="wins" && r10.Value != null)
																			{
																				r10.Read();
																				if(r10.Token.ToString()=="Int" && r10.Value != null)
																					tempProfile.wins = System.Convert.ToInt32(r10.Value.ToString());
																			}
																			else if(r10.Value.ToString()=="losses")
																			{
																				r10.Read();
																				if(r10.Token.ToString()=="Int" && r10.Value != null)
																					tempProfile.losses = System.Convert.ToInt32(r10.Value.ToString());
																			}			
																			else if(r10.Value.ToString()=="xp")
																			{
																				r10.Read();
																				if(r10.Value != null)
																					tempProfile.xp = System.Convert.ToSingle(r10.Value.ToString());
																			}
																			else if(r10.Value.ToString()=="hp")
																			{
																				r10.Read();
																				if(r10.Value != null)
																					tempProfile.hp = System.Convert.ToSingle(r10.Value.ToString());
																			}
																			else if(r10.Value.ToString()=="rp")
																			{
																				r10.Read();
																				if(r10.Value != null)
																					tempProfile.rp = System.Convert.ToSingle(r10.Value.ToString());
																			}
																			else if(r10.Value.ToString()=="level_completion")
																			{
																				r10.Read();
																				if(r10.Value != null)
																					tempProfile.level_completion = System.Convert.ToSingle(r10.Value.ToString());
																			}	
																		}
																	}
																}
															}
															else if(r10.Value.ToString() == "mode")
															{
																// mode and id are stored as sent and normalised
																// after the element ends.
																r10.Read();
																if(r10.Token.ToString()=="String" && r10.Value != null)
																	tempProfile.mode = r10.Value.ToString();
															}
															else if(r10.Value.ToString() == "id" )
															{
																r10.Read();
																if(r10.Token.ToString()=="String" && r10.Value != null)
																	tempProfile.userId = r10.Value.ToString();
															}
															else if(r10.Value.ToString() == "picture_url" )
															{
																r10.Read();
																if(r10.Token.ToString()=="String" && r10.Value != null)
																	tempProfile.icon_url = r10.Value.ToString();
															}
															else if(r10.Value.ToString() == "first_name" )
															{
																r10.Read();
																if(r10.Token.ToString()=="String" && r10.Value != null)
																	tempProfile.first_name = r10.Value.ToString();
															}
															else if(r10.Value.ToString() == "last_name" )
															{
																r10.Read();
																if(r10.Token.ToString()=="String" && r10.Value != null)
																	tempProfile.last_name = r10.Value.ToString();
															}
															else if(r10.Value.ToString() == "deviceid" )
															{
																r10.Read();
																if(r10.Token.ToString()=="String" && r10.Value != null)
																	tempProfile.deviceId = r10.Value.ToString();
															}
															else if(r10.Value.ToString() == "district" )
															{
																r10.Read();
																if(r10.Token.ToString()=="String" && r10.Value != null)
																	tempProfile.district = r10.Value.ToString();
															}
															else
															{
																// Other keys of the element go to extras as text
																// when their value is non-null; Add throws on a key
																// repeated in the same element.
																string key  = r10.Value.ToString();
																r10.Read();
																if(r10.Value != null)
																{
																	if(tempProfile.extras == null)
																		tempProfile.extras = new Hashtable();
																	tempProfile.extras.Add(key,r10.Value.ToString());
																}
															}
														}
													}
													if(bIsRandom)
													{
														if(profileList == null)
															profileList = new System.Collections.Generic.List<PB_Profile>();
														// Same normalisation as for challenge senders: a
														// lowercased mode containing guest, for example,
														// copies id into deviceId.
														if(tempProfile.mode != null && tempProfile.userId != null)
														{
															string checkMode = tempProfile.mode.ToLower();
															if(checkMode.Contains("fb"))
															{
																tempProfile.mode = "fb";
																tempProfile.fbId = tempProfile.userId;
															}
															else if(checkMode.Contains("guest"))
															{
																tempProfile.mode = "guest";
																tempProfile.deviceId = tempProfile.userId;
															}
														}
														// Every parsed element is added, whether or not any
														// key filled it.
														profileList.Add(tempProfile);	
													}
												}
											}
										}
									}
								}
							}
						}	
					}
					// This runs on every outer token. While data is null it takes profileList, so
					// once the list exists data refers to it and later additions show through; a
					// status error assigns its own table and ends the walk.
					if(data == null)
						data = profileList;
				}
				break;
			case PlayblazerRequest.PB_SEND_NEW_CHALLENGE:
				// The new-challenge reply describes the challenge just sent: states, sess_id, the
				// opponent under to, wallet, bet, session scores, the sender's profile scores and
				// custom values.
				LitJson.JsonReader r11 = new LitJson.JsonReader(jsonString);
				bool bFoundError11 = false;

				// The challenge is created up front, so its keys can come in any order.
				PB_NewChallenge newChallReply = new PB_NewChallenge();
				
				while(!bFoundError11 && r11.Read())
				{
					if(r11.Token.ToString() == "PropertyName")
					{
						
						if(r11.Value.ToString() == "status")
						{
							Hashtable ht = getStatusErrorResponse(r11);
							if(ht!=null)
							{
								bFoundError11 = true;
								data = ht;
							}
						}
						else if(r11.Value.ToString() == "states")
						{
							if(newChallReply == null)
								newChallReply = new PB_NewChallenge();
							r11.Read();
							if(r11.Token.ToString()=="ObjectStart")
							{
								while(r11.Read() && r11.Token.ToString() != "ObjectEnd")
								{
									if(r11.Token.ToString() == "PropertyName")
									{
										if(r11.Value.ToString()== "you")
										{
											r11.Read();
											if(r11.Token.ToString()=="String" && r11.Value != null)
												newChallReply.yourState = r11.Value.ToString();
										}
										else if(r11.Value.ToString()=="oppn")
										{
											r11.Read();
											if(r11.Token.ToString()=="String" && r11.Value != null)
												newChallReply.oppnState = r11.Value.ToString();
										}
									}
								}
							}
						}
						else if(r11.Value.ToString() == "sess_id")
						{
							if(newChallReply == null)
								newChallReply = new PB_NewChallenge();
							r11.Read();
							if(r11.Token.ToString()=="String" && r11.Value != null)
								newChallReply.sessId = r11.Value.ToString();
						}
						else if(r11.Value.ToString() == "to")
						{
							// to is the opponent; its mode is lowercased on read and normalised
							// after the object ends.
							r11.Read();
							if(r11.Token.ToString()=="ObjectStart")
							{
								if(newChallReply == null)
									newChallReply = new PB_NewChallenge();
								if(newChallReply.to == null)
									newChallReply.to = new PB_User();
								while(r11.Read() && r11.Token.ToString() != "ObjectEnd")
								{
									if(r11.Token.ToString() == "PropertyName")
									{
										if(r11.Value.ToString()=="first_name")
										{
											r11.Read();
											if(r11.Token.ToString()=="String" && r11.Value != null)
												newChallReply.to.first_name = r11.Value.ToString();
										}
										else if(r11.Value.ToString()=="last_name")
										{
											r11.Read();
											if(r11.Token.ToString()=="String" && r11.Value != null)
												newChallReply.to.last_name = r11.Value.ToString();
										}
										else if(r11.Value.ToString()=="deviceid")
										{
											r11.Read();
											if(r11.Token.ToString()=="String" && r11.Value != null)
												newChallReply.to.deviceId = r11.Value.ToString();
										}
										else if(r11.Value.ToString()=="picture_url")
										{
											r11.Read();
											if(r11.Token.ToString()=="String" && r11.Value != null)
												newChallReply.to.icon_url = r11.Value.ToString();
										}
										else if(r11.Value.ToString()=="id")
										{
											r11.Read();
											if(r11.Token.ToString()=="String" && r11.Value != null)
												newChallReply.to.userId = r11.Value.ToString();
										}
										else if(r11.Value.ToString()=="mode")
										{
											r11.Read();
											if(r11.Token.ToString()=="String" && r11.Value != null)
												newChallReply.to.mode = r11.Value.ToString().ToLower();
										}
										else if(r11.Value.ToString()=="district")
										{
											r11.Read();
											if(r11.Token.ToString()=="String" && r11.Value != null)
												newChallReply.to.district = r11.Value.ToString();
										}
										else if(r11.Value.ToString()=="profile_scores")
										{
											r11.Read();
											if(r11.Token.ToString()=="ObjectStart")
											{
												if(newChallReply == null)
													newChallReply = new PB_NewChallenge();
												while(r11.Read() && r11.Token.ToString() != "ObjectEnd")
												{
													if(r11.Token.ToString() == "PropertyName")
													{
														if(r11.Value.ToString()=="level")
														{
															r11.Read();
															if(r11.Token.ToString()=="Int" && r11.Value != null)
																newChallReply.to.level = System.Convert.ToInt32(r11.Value.ToString());
														}
														else if(r11.Value.ToString()=="played")
														{
															r11.Read();
															if(r11.Token.ToString()=="Int" && r11.Value != null)
																newChallReply.to.played = System.Convert.ToInt32(r11.Value.ToString());
														}	
														else if(r11.Value.ToString()=="wins" && r11.Value != null)
														{
															r11.Read();
															if(r11.Token.ToString()=="Int" && r11.Value != null)
																newChallReply.to.wins = System.Convert.ToInt32(r11.Value.ToString());
														}
														else if(r11.Value.ToString()=="losses")
														{
															r11.Read();
															if(r11.Token.ToString()=="Int" && r11.Value != null)
																newChallReply.to.losses = System.Convert.ToInt32(r11.Value.ToString());
														}			
														else if(r11.Value.ToString()=="xp")
														{
															r11.Read();
															if(r11.Value != null)
																newChallReply.to.xp = System.Convert.ToSingle(r11.Value.ToString());
														}
														else if(r11.Value.ToString()=="hp")
														{
															r11.Read();
															if(r11.Value != null)
																newChallReply.to.hp = System.Convert.ToSingle(r11.Value.ToString());
														}
														else if(r11.Value.ToString()=="rp")
														{
															r11.Read();
															if(r11.Value != null)
																newChallReply.to.rp = System.Convert.ToSingle(r11.Value.ToString());
														}
														else if(r11.Value.ToString()=="level_completion")
														{
															r11.Read();
														}	
													}
												}
											}
										}
										
										
									}
								}
								
								// Normalisation needs both mode and id on the opponent. Example:
								// mode guest, id d9 sets deviceId to d9 and mode to guest.
								if(newChallReply.to.mode != null && newChallReply.to.userId != null)
								{
									string checkMode = newChallReply.to.mode.ToLower();
									if(checkMode.Contains("fb"))
									{
										newChallReply.to.mode = "fb";
										newChallReply.to.fbId = newChallReply.to.userId;
									}
									else if(checkMode.Contains("guest"))
									{
										newChallReply.to.mode = "guest";
										newChallReply.to.deviceId = newChallReply.to.userId;
									}
								}
							}
						}
						else if(r11.Value.ToString() == "wallet" )
						{
							r11.Read();
							if(r11.Token.ToString()=="ObjectStart")
							{
								while(r11.Read() && r11.Token.ToString() != "ObjectEnd")
								{
									if(r11.Token.ToString() == "PropertyName" && r11.Value.ToString() == "currency" )
									{
										r11.Read();
										if(r11.Value != null)
										{
											// The wallet currency is stored on the challenge as a
											// float converted from the value's text.
											newChallReply.currency = System.Convert.ToSingle(r11.Value.ToString());
										}
									}
								}
							}
						}	
						else if(r11.Value.ToString() == "bet" )
						{
							r11.Read();
							if(r11.Token.ToString()=="ObjectStart")
							{
								while(r11.Read() && r11.Token.ToString() != "ObjectEnd")
								{
									if(r11.Token.ToString() == "PropertyName" && r11.Value.ToString() == "amount" )
									{
										r11.Read();
										if(r11.Value != null)
										{
											// bet.amount is converted with Convert.ToInt32, so a
											// fractional value throws.
											newChallReply.bet_amount = System.Convert.ToInt32(r11.Value.ToString());
										}
									}
								}
							}
						}	
						else if(r11.Value.ToString() == "sess_scores")
						{
							if(newChallReply == null)
								newChallReply = new PB_NewChallenge();
							r11.Read();
							if(r11.Token.ToString()=="ObjectStart")
							{
								while(r11.Read() && r11.Token.ToString() != "ObjectEnd")
								{
									if(r11.Token.ToString() == "PropertyName")
									{
										if(r11.Value.ToString()== "you")
										{
											r11.Read();
											if(r11.Value != null)
												newChallReply.yourSessScore = System.Convert.ToInt32(r11.Value.ToString());
											}
										else if(r11.Value.ToString()=="oppn")
										{
											r11.Read();
											if(r11.Value != null)
												newChallReply.oppnSessScore = System.Convert.ToInt32(r11.Value.ToString());
										}
									}
								}
							}
						}
						else if(r11.Value.ToString() == "your_profile_scores")
						{
							r11.Read();
							if(r11.Token.ToString()=="ObjectStart")
							{
								if(newChallReply == null)
									newChallReply = new PB_NewChallenge();
								// your_profile_score is created only when that object arrives;
								// otherwise it stays null on the result.
								if(newChallReply.your_profile_score == null)
									newChallReply.your_profile_score = new PB_ProfileScore();
								while(r11.Read() && r11.Token.ToString() != "ObjectEnd")
								{
									if(r11.Token.ToString() == "PropertyName")
									{
										if(r11.Value.ToString()=="level")
										{
											r11.Read();
											if(r11.Token.ToString()=="Int" && r11.Value != null)
												newChallReply.your_profile_score.level = System.Convert.ToInt32(r11.Value.ToString());
										}
										else if(r11.Value.ToString()=="played")
										{
											r11.Read();
											if(r11.Token.ToString()=="Int" && r11.Value != null)
												newChallReply.your_profile_score.played = System.Convert.ToInt32(r11.Value.ToString());
										}	
										else if(r11.Value.ToString()=="wins" && r11.Value != null)
										{
											r11.Read();
											if(r11.Token.ToString()=="Int" && r11.Value != null)
												newChallReply.your_profile_score.wins = System.Convert.ToInt32(r11.Value.ToString());
										}
										else if(r11.Value.ToString()=="losses")
										{
											r11.Read();
											if(r11.Token.ToString()=="Int" && r11.Value != null)
												newChallReply.your_profile_score.losses = System.Convert.ToInt32(r11.Value.ToString());
										}			
										else if(r11.Value.ToString()=="xp")
										{
											r11.Read();
											if(r11.Value != null)
												newChallReply.your_profile_score.xp = System.Convert.ToSingle(r11.Value.ToString());
										}
										else if(r11.Value.ToString()=="hp")
										{
											r11.Read();
											if(r11.Value != null)
												newChallReply.your_profile_score.hp = System.Convert.ToSingle(r11.Value.ToString());
										}
										else if(r11.Value.ToString()=="rp")
										{
											r11.Read();
											if(r11.Value != null)
												newChallReply.your_profile_score.rp = System.Convert.ToSingle(r11.Value.ToString());
										}
										else if(r11.Value.ToString()=="level_completion")
										{
											r11.Read();
											if(r11.Value != null)
												newChallReply.your_profile_score.level_completion = System.Convert.ToSingle(r11.Value.ToString());
										}	
									}
								}
							}
						}
						else if(r11.Value.ToString()=="custom")
						{
							r11.Read();
							if(r11.Token.ToString()=="ObjectStart")
							{
								if(newChallReply == null)
									newChallReply = new PB_NewChallenge();	
								while(r11.Read() && r11.Token.ToString() != "ObjectEnd")
								{
									if(r11.Token.ToString() == "PropertyName")
									{
										//save additional key pair values in custom data....
										string key = r11.Value.ToString();
										r11.Read();
										if(r11.Value != null)
										{
											if(newChallReply.custom == null)
												newChallReply.custom = new Hashtable();
											// custom values are kept as text; Add throws on a key
											// repeated within the custom object.
											newChallReply.custom.Add(key,r11.Value.ToString());
										}
									}
								}
							}
						}
					}
				}
				// The challenge is returned only when sess_id was read and no error was recorded;
				// a reply without sess_id returns null.
				if(newChallReply != null && newChallReply.sessId != null && data == null)
					data = newChallReply;
				
				break;
			case PlayblazerRequest.PB_SEND_CHALLENGE_REPLY:
				// The challenge-reply reply mirrors the new-challenge case but fills a
				// PB_ChallengeReply, which here is made lazily.
				LitJson.JsonReader r12 = new LitJson.JsonReader(jsonString);
				bool bFoundError12 = false;
				
				PB_ChallengeReply replyFromChall = null;
				
				while(!bFoundError12 && r12.Read())
				{
					if(r12.Token.ToString() == "PropertyName")
					{
						
						if(r12.Value.ToString() == "status")
						{
							Hashtable ht = getStatusErrorResponse(r12);
							if(ht!=null)
							{
									bFoundError12 = true;
									data = ht;
							}
							else
							{
								// A successful status creates the reply, but it is still returned
								// only if sess_id is read as well.
								if(replyFromChall == null)
									replyFromChall = new PB_ChallengeReply();
							}
						}
						
						else if(r12.Value.ToString() == "states")
						{
							if(replyFromChall == null)
								replyFromChall = new PB_ChallengeReply();
							r12.Read();
							if(r12.Token.ToString()=="ObjectStart")
							{
								while(r12.Read() && r12.Token.ToString() != "ObjectEnd")
								{
									if(r12.Token.ToString() == "PropertyName")
									{
										if(r12.Value.ToString()== "you")
										{
											r12.Read();
											if(r12.Token.ToString()=="String" && r12.Value != null)
												replyFromChall.yourState = r12.Value.ToString();
										}
										else if(r12.Value.ToString()=="oppn")
										{
											r12.Read();
											if(r12.Token.ToString()=="String" && r12.Value != null)
												replyFromChall.oppnState = r12.Value.ToString();
										}
									}
								}
							}
						}
						else if(r12.Value.ToString() == "score")
						{
							// score here is an object of you and oppn floats.
							if(replyFromChall == null)
								replyFromChall = new PB_ChallengeReply();
							r12.Read();
							if(r12.Token.ToString()=="ObjectStart")
							{
								while(r12.Read() && r12.Token.ToString() != "ObjectEnd")
								{
									if(r12.Token.ToString() == "PropertyName")
									{
										if(r12.Value.ToString()== "you")
										{
											r12.Read();
											if(r12.Value != null)
												replyFromChall.yourScore = System.Convert.ToSingle(r12.Value.ToString());
										}
										else if(r12.Value.ToString()=="oppn")
										{
											r12.Read();
											if(r12.Value != null)
												replyFromChall.oppnScore = System.Convert.ToSingle(r12.Value.ToString());
										}
									}
								}
							}
						}
						else if(r12.Value.ToString() == "sess_scores")
						{
							if(replyFromChall == null)
								replyFromChall = new PB_ChallengeReply();
							r12.Read();
							if(r12.Token.ToString()=="ObjectStart")
							{
								while(r12.Read() && r12.Token.ToString() != "ObjectEnd")
								{
									if(r12.Token.ToString() == "PropertyName")
									{
										if(r12.Value.ToString()== "you")
										{
											r12.Read();
											if(r12.Value != null)
												replyFromChall.yourSessScore = System.Convert.ToInt32(r12.Value.ToString());
											}
										else if(r12.Value.ToString()=="oppn")
										{
											r12.Read();
											if(r12.Value != null)
												replyFromChall.oppnSessScore = System.Convert.ToInt32(r12.Value.ToString());
										}
									}
								}
							}
						}
						else if(r12.Value.ToString() == "result")
						{
							if(replyFromChall == null)
								replyFromChall = new PB_ChallengeReply();
							r12.Read();
							// result is kept only as a String token.
							if(r12.Token.ToString()=="String" && r12.Value != null)
								replyFromChall.result = r12.Value.ToString();
						}
						else if(r12.Value.ToString() == "sess_id")
						{
							if(replyFromChall == null)
								replyFromChall = new PB_ChallengeReply();
							r12.Read();
							if(r12.Token.ToString()=="String" && r12.Value != null)
								replyFromChall.sessId = r12.Value.ToString();
						}														
						else if(r12.Value.ToString() == "your_profile_scores")
						{
							if(replyFromChall == null)
								replyFromChall = new PB_ChallengeReply();
							r12.Read();
							if(r12.Token.ToString()=="ObjectStart")
							{
								// your_profile_scores is created only when its object arrives, and
								// filled like the other score blocks.
								if(replyFromChall.your_profile_scores == null)
									replyFromChall.your_profile_scores = new PB_ProfileScore();
								while(r12.Read() && r12.Token.ToString() != "ObjectEnd")
								{
									if(r12.Token.ToString() == "PropertyName")
									{
										if(r12.Value.ToString()=="level")
										{
											r12.Read();
											if(r12.Token.ToString()=="Int" && r12.Value != null)
												replyFromChall.your_profile_scores.level = System.Convert.ToInt32(r12.Value.ToString());
										}
										else if(r12.Value.ToString()=="played")
										{
											r12.Read();
											if(r12.Token.ToString()=="Int" && r12.Value != null)
												replyFromChall.your_profile_scores.played = System.Convert.ToInt32(r12.Value.ToString());
										}	
										else if(r12.Value.ToString()=="wins" && r12.Value != null)
										{
											r12.Read();
											if(r12.Token.ToString()=="Int" && r12.Value != null)
												replyFromChall.your_profile_scores.wins = System.Convert.ToInt32(r12.Value.ToString());
										}
										else if(r12.Value.ToString()=="losses")
										{
											r12.Read();
											if(r12.Token.ToString()=="Int" && r12.Value != null)
												replyFromChall.your_profile_scores.losses = System.Convert.ToInt32(r12.Value.ToString());
										}			
										else if(r12.Value.ToString()=="xp")
										{
											r12.Read();
											if(r12.Value != null)
												replyFromChall.your_profile_scores.xp = System.Convert.ToSingle(r12.Value.ToString());
										}
										else if(r12.Value.ToString()=="hp")
										{
											r12.Read();
											if(r12.Value != null)
												replyFromChall.your_profile_scores.hp = System.Convert.ToSingle(r12.Value.ToString());
										}
										else if(r12.Value.ToString()=="rp")
										{
											r12.Read();
											if(r12.Value != null)
												replyFromChall.your_profile_scores.rp = System.Convert.ToSingle(r12.Value.ToString());
										}
										else if(r12.Value.ToString()=="level_completion")
										{
											r12.Read();
											if(r12.Value != null)
												replyFromChall.your_profile_scores.level_completion = System.Convert.ToSingle(r12.Value.ToString());	
										}	
									}
								}
							}
						}
						else if(r12.Value.ToString() == "wallet" )
						{
							if(replyFromChall == null)
								replyFromChall = new PB_ChallengeReply();
							r12.Read();
							if(r12.Token.ToString()=="ObjectStart")
							{
								while(r12.Read() && r12.Token.ToString() != "ObjectEnd")
								{
									if(r12.Token.ToString() == "PropertyName" && r12.Value.ToString() == "currency" )
									{
										r12.Read();
										if(r12.Value != null)
										{
											replyFromChall.currency = System.Convert.ToSingle(r12.Value.ToString());
										}
									}
								}
							}
						}
						else if(r12.Value.ToString() == "bet" )
						{
							if(replyFromChall == null)
								replyFromChall = new PB_ChallengeReply();
							r12.Read();
							if(r12.Token.ToString()=="ObjectStart")
							{
								while(r12.Read() && r12.Token.ToString() != "ObjectEnd")
								{
									if(r12.Token.ToString() == "PropertyName")
									{
										// bet may carry amount and total_bet_amount as whole
										// numbers and earnings as a float.
										if( r12.Value.ToString() == "amount" )
										{
											r12.Read();
											if(r12.Value != null)
											{
												replyFromChall.bet_amount = System.Convert.ToInt32(r12.Value.ToString());
											}
										}
										else if( r12.Value.ToString() == "total_bet_amount" )
										{
											r12.Read();
											if(r12.Value != null)
											{
												replyFromChall.total_bet_amount = System.Convert.ToInt32(r12.Value.ToString());
											}
										}
										else if( r12.Value.ToString() == "earnings" )
										{
											r12.Read();
											if(r12.Value != null)
											{
												replyFromChall.earnings = System.Convert.ToSingle(r12.Value.ToString());
											}
										}	
									}						
								}
							}
						}
						else if(r12.Value.ToString()=="custom")
						{
							r12.Read();
							if(r12.Token.ToString()=="ObjectStart")
							{
								if(replyFromChall == null)
									replyFromChall = new PB_ChallengeReply();	
								while(r12.Read() && r12.Token.ToString() != "ObjectEnd")
								{
									if(r12.Token.ToString() == "PropertyName")
									{
										//save additional key pair values in custom data....
										string key = r12.Value.ToString();
										r12.Read();
										if(r12.Value != null)
										{
											if(replyFromChall.custom == null)
												replyFromChall.custom = new Hashtable();
											replyFromChall.custom.Add(key,r12.Value.ToString());
										}
									}
								}
							}
						}
					}
				}
				// Returned only when sess_id was read and no error table was set.
				if(replyFromChall != null && replyFromChall.sessId != null && data == null)
					data = replyFromChall;
				break;
			case PlayblazerRequest.PB_CHECK_CHALLENGE_POSSIBLITY:
				// The challenge check reads sess_id, can_challenge and up to two round scores into
				// a PB_ChallengePossiblity.
				LitJson.JsonReader r13 = new LitJson.JsonReader(jsonString);
				bool bFoundError13 = false;
				
				Hashtable status_ht = new Hashtable();
				
				PB_ChallengePossiblity challPoss = null;
				
				while(!bFoundError13 && r13.Read())
				{
					if(r13.Token.ToString() == "PropertyName")
					{
						
						if(r13.Value.ToString() == "status")
						{
							Hashtable ht = getStatusErrorResponse(r13);
							if(ht!=null)
							{
								bFoundError13 = true;
								data = ht;
							}
							else
							{
								// On success status_ht gets status, type and, if present,
								// extraInfo; the value returned by this case is challPoss, not
								// this table.
								status_ht.Add("status", "ok");
								status_ht.Add("type", PlayblazerRequestError.PB_NO_ERROR);
								if(extraInfo != null)
									status_ht.Add("extraInfo",extraInfo);
							}
						}
						else if(r13.Value.ToString() == "sess_id")
						{
							if(challPoss == null)
								challPoss = new PB_ChallengePossiblity();
							r13.Read();
							if(r13.Token.ToString()=="String" && r13.Value != null)
								challPoss.sessId = r13.Value.ToString();
						}
						else if(r13.Value.ToString() == "can_challenge")
						{
							if(challPoss == null)
								challPoss = new PB_ChallengePossiblity();
							r13.Read();
							// can_challenge goes through Convert.ToBoolean on the value's text, so
							// a Boolean token parses and a number or other text throws
							// FormatException.
							if(r13.Value != null)
								challPoss.bCanChallenge = System.Convert.ToBoolean(r13.Value.ToString());
						}
						else if(r13.Value.ToString() == "round_scores")
						{
							if(challPoss == null)
								challPoss = new PB_ChallengePossiblity();
							
							r13.Read();
							if(r13.Token.ToString()=="ArrayStart")
							{
								while(r13.Read() && r13.Token.ToString() != "ArrayEnd")
								{
									if(r13.Token.ToString()=="ObjectStart")
									{
										PB_RoundScore tempRoundScore = null;
										// The first round_scores element fills roundScore_1 and
										// the second roundScore_2 on the result.
										if(challPoss.roundScore_1 == null)
										{
											challPoss.roundScore_1 = new PB_RoundScore();
											tempRoundScore = challPoss.roundScore_1;
										}
										else if(challPoss.roundScore_2 == null)
										{
											challPoss.roundScore_2 = new PB_RoundScore();
											tempRoundScore = challPoss.roundScore_2;
										}										
										while(r13.Read() && r13.Token.ToString() != "ObjectEnd")
										{
											if(r13.Token.ToString() == "PropertyName")
											{
												if(r13.Value.ToString()=="extra")
												{
													r13.Read();
													if(r13.Token.ToString()=="ObjectStart")
													{
														while(r13.Read() && r13.Token.ToString() != "ObjectEnd")
														{
															if(r13.Token.ToString() == "PropertyName" && r13.Value.ToString()=="custom")
															{
																r13.Read();
																if(r13.Token.ToString()=="ObjectStart")
																{
																	while(r13.Read() && r13.Token.ToString() != "ObjectEnd")
																	{
																		if(r13.Token.ToString() == "PropertyName")
																		{
																			string key = r13.Value.ToString();
																			r13.Read();
																			if(r13.Value != null)
																			{
																				if(tempRoundScore.custom == null)
																					tempRoundScore.custom = new Hashtable();
																				tempRoundScore.custom.Add(key,r13.Value.ToString());
																			}
																		}
																	}
																}
															}
														}
													}
												}
												else if(r13.Value.ToString()=="user")
												{	
													r13.Read();
													if(r13.Token.ToString()=="ObjectStart")
													{
														while(r13.Read() && r13.Token.ToString() != "ObjectEnd")
														{
															if(r13.Token.ToString() == "PropertyName" && r13.Value.ToString()=="attribs")
															{
																r13.Read();
																if(r13.Token.ToString()=="ObjectStart")
																{
																	while(r13.Read() && r13.Token.ToString() != "ObjectEnd")
																	{
																		if(r13.Token.ToString() == "PropertyName")
																		{
																			if(r13.Value.ToString() == "first_name")
																			{	
																				r13.Read();
																				if(r13.Token.ToString()=="String" && r13.Value != null)
																					tempRoundScore.first_name = r13.Value.ToString();
																			}
																			else if(r13.Value.ToString() == "last_name")
																			{	
																				r13.Read();
																				if(r13.Token.ToString()=="String" && r13.Value != null)
																					tempRoundScore.last_name = r13.Value.ToString();
																			}
																			else if(r13.Value.ToString() == "deviceid")
																			{	
																				r13.Read();
																				if(r13.Token.ToString()=="String" && r13.Value != null)
																					tempRoundScore.deviceId = r13.Value.ToString();
																			}
																			else if(r13.Value.ToString() == "fbid")
																			{	
																				r13.Read();
																				if(r13.Token.ToString()=="String" && r13.Value != null)
																					tempRoundScore.fbId = r13.Value.ToString();
																			}
																			else if(r13.Value.ToString() == "email")
																			{	
																				r13.Read();
																				if(r13.Token.ToString()=="String" && r13.Value != null)
																					tempRoundScore.email = r13.Value.ToString();
																			}
																			else if(r13.Value.ToString() == "district")
																			{	
																				r13.Read();
																				if(r13.Token.ToString()=="String" && r13.Value != null)
																					tempRoundScore.district = r13.Value.ToString();
																			}
																			else
																			{
																				string key  = r13.Value.ToString();
																				r13.Read();
																				if(r13.Value != null)
																				{
																					if(tempRoundScore.extras == null)
																						tempRoundScore.extras = new Hashtable();
																					tempRoundScore.extras.Add(key,r13.Value.ToString());
																				}
																			}
																		}
																	}
																	if(tempRoundScore != null)
																	{
																		tempRoundScore.setMode();
																	}
																}
															}
														}
													}
												}
												else if(r13.Value.ToString()== "xp")
												{	
													r13.Read();
													if(r13.Value != null)
														tempRoundScore.xp = System.Convert.ToSingle(r13.Value.ToString());
												}
												else if(r13.Value.ToString()== "hp")
												{	
													r13.Read();
													if(r13.Value != null)
														tempRoundScore.hp = System.Convert.ToSingle(r13.Value.ToString());
												}
												else if(r13.Value.ToString()== "rp")
												{	
													r13.Read();
												}
												else if(r13.Value.ToString()== "score")
												{	
													r13.Read();
													if(r13.Value != null)
														tempRoundScore.score = System.Convert.ToSingle(r13.Value.ToString());
												}
												else if(r13.Value.ToString()== "start_time")
												{	
													r13.Read();
													// start_time is stored as text for any non-null
													// value; end_time is read past.
													if(r13.Value != null)
														tempRoundScore.start_time = r13.Value.ToString();
												}
												else if(r13.Value.ToString() == "end_time")	
												{	
													r13.Read();
												}
												else if(r13.Value.ToString()== "bet")
												{	
													r13.Read();
													if(r13.Token.ToString()=="ObjectStart")
													{
														while(r13.Read() && r13.Token.ToString() != "ObjectEnd")
														{
															if(r13.Token.ToString() == "PropertyName" &&  r13.Value.ToString()=="amount")
															{
																r13.Read();
																if(r13.Value != null)
																	tempRoundScore.bet_amount = System.Convert.ToInt32(r13.Value.ToString());
															}
														}
													}
												}		
											}
										}
									}
								}
							}
						}
					}
				}
				// challPoss exists only if sess_id, can_challenge or round_scores appeared;
				// otherwise this case returns null.
				if(challPoss != null && data == null)
					data = challPoss;
				break;
			case PlayblazerRequest.PB_GET_USER_LEADERBOARD:
				// The user leaderboard is read from leaderboards, an object of named boards, each
				// holding you, global and friends.
				LitJson.JsonReader r14 = new LitJson.JsonReader(jsonString);
				bool bFoundError14 = false;
				
				PB_UserLeaderboard userLeaderboard = null;
				
				while(!bFoundError14 && r14.Read())
				{
					if(r14.Token.ToString() == "PropertyName")
					{
						
						if(r14.Value.ToString() == "status")
						{
							Hashtable ht = getStatusErrorResponse(r14);
							if(ht!=null)
							{
								bFoundError14 = true;
								data = ht;
							}
						}
						else if(r14.Value.ToString() == "leaderboards")
						{
							r14.Read();
							if(r14.Token.ToString()=="ObjectStart")
							{
								if(userLeaderboard == null)
									userLeaderboard = new PB_UserLeaderboard();
								while(r14.Read() && r14.Token.ToString() != "ObjectEnd")
								{
									if(r14.Token.ToString() == "PropertyName")
									{
										// All named boards write into the same userLeaderboard, so
										// when several boards arrive their global and friends
										// entries append to the same lists and later you values
										// overwrite earlier ones. Example: level then rp boards
										// with two global entries each give a global list of four.
										if(r14.Value.ToString()== "level" ||
										   r14.Value.ToString()== "rp"    ||
										   r14.Value.ToString()== "wins"  ||
										   r14.Value.ToString()== "played" ||
										   r14.Value.ToString()== "score" ||
										   r14.Value.ToString()== "district" ||
										   r14.Value.ToString()== "ratio" ||
											r14.Value.ToString()== "personal-best-incr" ||
											r14.Value.ToString()== "personal-best-decr" ||
											r14.Value.ToString()== "distance-incr" ||
											r14.Value.ToString()== "distance-decr")
										{	
											r14.Read();
											if(r14.Token.ToString()=="ObjectStart")
											{
												while(r14.Read() && r14.Token.ToString() != "ObjectEnd")
												{
													if(r14.Token.ToString() == "PropertyName")
													{
														if(r14.Value.ToString() == "you")
														{
															// you is created once and reused across boards.
															if(userLeaderboard.you == null)
																userLeaderboard.you = new PB_Score();
															r14.Read();
															if(r14.Token.ToString()=="ObjectStart")
															{
																while(r14.Read() && r14.Token.ToString() != "ObjectEnd")
																{
																	if(r14.Token.ToString() == "PropertyName")
																	{
																		if(r14.Value.ToString() == "rank_friends")
																		{
																			r14.Read();
																			// Ranks and counters go through Convert.ToInt32 with
																			// no token check, so a fractional value throws;
																			// ratio, rp, best and distance become floats.
																			if(r14.Value != null)
																				userLeaderboard.you.rank_friends = System.Convert.ToInt32(r14.Value.ToString());
																		}
																		else if(r14.Value.ToString() == "rank_global")
																		{
																			r14.Read();
																			if(r14.Value != null)
																				userLeaderboard.you.rank_global = System.Convert.ToInt32(r14.Value.ToString());
																		}
																		else if(r14.Value.ToString() == "level")
																		{
																			r14.Read();
																			if(r14.Value != null)
																				userLeaderboard.you.level = System.Convert.ToInt32(r14.Value.ToString());
																		}
																		else if(r14.Value.ToString() == "wins")
																		{
																			r14.Read();
																			if(r14.Value != null)
																				userLeaderboard.you.wins = System.Convert.ToInt32(r14.Value.ToString());
																		}
																		else if(r14.Value.ToString() == "played")
																		{
																			r14.Read();
																			if(r14.Value != null)
																				userLeaderboard.you.played = System.Convert.ToInt32(r14.Value.ToString());
																		}
																		else if(r14.Value.ToString() == "ratio")
																		{
																			r14.Read();
																			if(r14.Value != null)
																				userLeaderboard.you.ratio = System.Convert.ToSingle(r14.Value.ToString());
																		}
																		else if(r14.Value.ToString() == "rp")
																		{
																			r14.Read();
																			if(r14.Value != null)
																				userLeaderboard.you.rp = System.Convert.ToSingle(r14.Value.ToString());
																		}
																		else if(r14.Value.ToString() == "best")
																		{
																			r14.Read();
																			if(r14.Value != null)
																				userLeaderboard.you.best = System.Convert.ToSingle(r14.Value.ToString());
																		}
																		else if(r14.Value.ToString() == "distance")
																		{
																			r14.Read();
																			if(r14.Value != null)
																				userLeaderboard.you.distance = System.Convert.ToSingle(r14.Value.ToString());
																		}
																	}
																}
															}
														}
														else if(r14.Value.ToString()== "global")
														{
															r14.Read();
															if(r14.Token.ToString()=="ArrayStart")
															{
																while(r14.Read() && r14.Token.ToString() != "ArrayEnd")
																{
																	if(r14.Token.ToString()=="ObjectStart")
																	{	
																		if(userLeaderboard.global == null)
																			userLeaderboard.global = new System.Collections.Generic.List<PB_Score>();
																		// Each global element becomes one PB_Score, added
																		// after its object ends even if it had no keys.
																		PB_Score leaders = new PB_Score();
																		while(r14.Read() && r14.Token.ToString() != "ObjectEnd")
																		{
																			if(r14.Token.ToString() == "PropertyName")
																			{
																				if(r14.Value.ToString() == "user")
																				{
																					r14.Read();
																					if(r14.Token.ToString()=="ObjectStart")
																					{
																						while(r14.Read() && r14.Token.ToString() != "ObjectEnd")
																						{
																							if(r14.Token.ToString() == "PropertyName" && r14.Value.ToString()=="attribs")
																							{
																								r14.Read();
																								if(r14.Token.ToString()=="ObjectStart")
																								{
																									while(r14.Read() && r14.Token.ToString() != "ObjectEnd")
																									{
																										if(r14.Token.ToString() == "PropertyName")
																										{
																											if(r14.Value.ToString() == "first_name")
																											{	
																												r14.Read();
																												if(r14.Token.ToString()=="String" && r14.Value != null)
																													leaders.first_name = r14.Value.ToString();
																											}
																											else if(r14.Value.ToString() == "last_name")
																											{
																												r14.Read();
																												if(r14.Token.ToString()=="String" && r14.Value != null)
																													leaders.last_name = r14.Value.ToString();
																											}
																											else if(r14.Value.ToString() == "deviceid")
																											{
																												r14.Read();
																												if(r14.Token.ToString()=="String" && r14.Value != null)
																													leaders.deviceId = r14.Value.ToString();
																											}
																											else if(r14.Value.ToString() == "fbid")
																											{
																												r14.Read();
																												if(r14.Token.ToString()=="String" && r14.Value != null)
																													leaders.fbId = r14.Value.ToString();
																											}
																											else if(r14.Value.ToString() == "picture_url")
																											{
																												r14.Read();
																												if(r14.Token.ToString()=="String" && r14.Value != null)
																													leaders.icon_url = r14.Value.ToString();
																											}
																											else if(r14.Value.ToString() == "district")
																											{
																												r14.Read();
																												if(r14.Token.ToString()=="String" && r14.Value != null)
																													leaders.district = r14.Value.ToString();
																											}
																										}
																									}
																								}
																							}
																						}
																						if(leaders != null)
																						{
																							// setMode runs only when the element has a user
																							// object, after its attribs close.
																							leaders.setMode();
																						}
																					}
																				}
																				else if(r14.Value.ToString()=="rank")
																				{
																					r14.Read();
																					if(r14.Value != null)
																						leaders.rank = System.Convert.ToInt32(r14.Value.ToString());
																				}
																				else if(r14.Value.ToString()=="level")
																				{
																					r14.Read();
																					if(r14.Value != null)
																						leaders.level = System.Convert.ToInt32(r14.Value.ToString());
																				}
																				else if(r14.Value.ToString()=="wins")
																				{
																					r14.Read();
																					if(r14.Value != null)
																						leaders.wins = System.Convert.ToInt32(r14.Value.ToString());
																				}
																				else if(r14.Value.ToString()=="played")
																				{
																					r14.Read();
																					if(r14.Value != null)
																						leaders.played = System.Convert.ToInt32(r14.Value.ToString());
																				}
																				else if(r14.Value.ToString()=="rp")
																				{
																					r14.Read();
																					if(r14.Value != null)
																						leaders.rp = System.Convert.ToSingle(r14.Value.ToString());
																				}
																				else if(r14.Value.ToString()=="ratio")
																				{
																					r14.Read();
																					if(r14.Value != null)
																						leaders.ratio = System.Convert.ToSingle(r14.Value.ToString());
																				}
																				else if(r14.Value.ToString()=="best")
																				{
																					r14.Read();
																					if(r14.Value != null)
																						leaders.best = System.Convert.ToSingle(r14.Value.ToString());
																				}
																				else if(r14.Value.ToString()=="distance")
																				{
																					r14.Read();
																					if(r14.Value != null)
																						leaders.distance = System.Convert.ToSingle(r14.Value.ToString());
																				}
																			}
																		}
																		userLeaderboard.global.Add(leaders);
																	}	
																}
															}
														}
														else if(r14.Value.ToString()=="friends")
														{
															r14.Read();
															if(r14.Token.ToString()=="ArrayStart")
															{
																while(r14.Read() && r14.Token.ToString() != "ArrayEnd")
																{
																	if(r14.Token.ToString()=="ObjectStart")
																	{	
																		if(userLeaderboard.friends == null)
																			userLeaderboard.friends = new System.Collections.Generic.List<PB_Score>();
																		// friends elements carry flat keys, with fname and
																		// lname for the names.
																		PB_Score leaders = new PB_Score();
																		while(r14.Read() && r14.Token.ToString() != "ObjectEnd")
																		{
																			if(r14.Token.ToString() == "PropertyName")
																			{
																				if(r14.Value.ToString() == "fbid")
																				{
																					r14.Read();
																					if(r14.Token.ToString()=="String" && r14.Value != null)
																						leaders.fbId = r14.Value.ToString();
																				}
																				else if(r14.Value.ToString()== "deviceid")
																				{
																					r14.Read();
																					if(r14.Token.ToString()=="String" && r14.Value != null)
																						leaders.deviceId = r14.Value.ToString();
																					}
																				else if(r14.Value.ToString()== "fname")
																				{
																					r14.Read();
																					if(r14.Token.ToString()=="String" && r14.Value != null)
																						leaders.first_name = r14.Value.ToString();
																				}
																				else if(r14.Value.ToString()== "lname")
																				{
																					r14.Read();
																					if(r14.Token.ToString()=="String" && r14.Value != null)
																						leaders.last_name = r14.Value.ToString();
																				}
																				else if(r14.Value.ToString()== "rank")
																				{
																					r14.Read();
																					if(r14.Value != null)
																						leaders.rank = System.Convert.ToInt32(r14.Value.ToString());
																				}
																				else if(r14.Value.ToString()== "level")
																				{
																					r14.Read();
																					if(r14.Value != null)
																						leaders.level = System.Convert.ToInt32(r14.Value.ToString());
																				}
																				else if(r14.Value.ToString()== "wins")
																				{
																					r14.Read();
																					if(r14.Value != null)
																						leaders.wins = System.Convert.ToInt32(r14.Value.ToString());
																				}
																				else if(r14.Value.ToString()== "played")
																				{
																					r14.Read();
																					if(r14.Value != null)
																						leaders.played = System.Convert.ToInt32(r14.Value.ToString());
																				}
																				else if(r14.Value.ToString()== "rp")
																				{
																					r14.Read();
																					if(r14.Value != null)
																						leaders.rp = System.Convert.ToSingle(r14.Value.ToString());
																				}
																				else if(r14.Value.ToString()== "ratio")
																				{
																					r14.Read();
																					if(r14.Value != null)
																						leaders.ratio = System.Convert.ToSingle(r14.Value.ToString());
																				}
																				else if(r14.Value.ToString()== "best")
																				{
																					r14.Read();
																					if(r14.Value != null)
																						leaders.best = System.Convert.ToSingle(r14.Value.ToString());
																				}
																				else if(r14.Value.ToString()== "distance")
																				{
																					r14.Read();
																					if(r14.Value != null)
																						leaders.distance = System.Convert.ToSingle(r14.Value.ToString());
																				}
																				else if(r14.Value.ToString()== "picture_url")
																				{
																					r14.Read();
																					if(r14.Token.ToString()=="String" && r14.Value != null)
																						leaders.icon_url = r14.Value.ToString();
																				}
																				else if(r14.Value.ToString()== "district")
																				{
																					r14.Read();
																					if(r14.Token.ToString()=="String" && r14.Value != null)
																						leaders.district = r14.Value.ToString();
																				}
																			}
																		}
																		if(leaders != null)
																		{
																			// Friends entries always get setMode before being
																			// added.
																			leaders.setMode();
																		}
																		userLeaderboard.friends.Add(leaders);
																	}	
																}
															}
														}
													}
												}
											}
										}
									}
								}
							}
						}
					}
				}
				// userLeaderboard exists only when leaderboards was an object; otherwise null is
				// returned.
				if(data == null && userLeaderboard != null)
					data =userLeaderboard;	
				break;
			case PlayblazerRequest.PB_GET_GLOBAL_LEADERBOARD:
				// The global leaderboard gathers entries from district boards and from the all
				// arrays of named boards into one list, globalLeaderboard.all.
				LitJson.JsonReader r15 = new LitJson.JsonReader(jsonString);
				bool bFoundError15 = false;
				
				PB_GlobalLeaderboard globalLeaderboard = null;
				
				while(!bFoundError15 && r15.Read())
				{
					if(r15.Token.ToString() == "PropertyName")
					{
						
						if(r15.Value.ToString() == "status")
						{
							Hashtable ht = getStatusErrorResponse(r15);
							if(ht!=null)
							{
								bFoundError15 = true;
								data = ht;
							}
						}
						else if(r15.Value.ToString() == "leaderboards")
						{
							r15.Read();
							if(r15.Token.ToString()=="ObjectStart")
							{
								if(globalLeaderboard == null)
									globalLeaderboard = new PB_GlobalLeaderboard();
								while(r15.Read() && r15.Token.ToString() != "ObjectEnd")
								{
									if(r15.Token.ToString() == "PropertyName")
									{
										// districts and district arrays hold per-district entries;
										// each entry's district name is read from district.name.
										if(r15.Value.ToString()== "districts"  || r15.Value.ToString()== "district")
										{	
											r15.Read();
											if(r15.Token.ToString()=="ArrayStart")
											{
												while(r15.Read() && r15.Token.ToString() != "ArrayEnd")
												{
													if(r15.Token.ToString()=="ObjectStart")
													{
														if(globalLeaderboard.all == null)
															globalLeaderboard.all = new System.Collections.Generic.List<PB_Score>();
														PB_Score districts = new PB_Score();
														while(r15.Read() && r15.Token.ToString() != "ObjectEnd")
														{
															if(r15.Token.ToString() == "PropertyName")
															{
																if(r15.Value.ToString() == "rank")
																{
																	r15.Read();
																	if(r15.Value != null)
																		districts.rank = System.Convert.ToInt32(r15.Value.ToString());
																}
																else if(r15.Value.ToString()=="level")
																{
																	r15.Read();
																	if(r15.Value != null)
																		districts.level = System.Convert.ToInt32(r15.Value.ToString());
																}
																else if(r15.Value.ToString()=="wins")
																{
																	r15.Read();
																	if(r15.Value != null)
																		districts.wins = System.Convert.ToInt32(r15.Value.ToString());
																}
																else if(r15.Value.ToString()=="played")
																{
																	r15.Read();
																	if(r15.Value != null)
																		districts.played = System.Convert.ToInt32(r15.Value.ToString());
																}
																else if(r15.Value.ToString()=="rp")
																{
																	r15.Read();
																	if(r15.Value != null)
																		districts.rp = System.Convert.ToSingle(r15.Value.ToString());
																}
																else if(r15.Value.ToString()=="ratio")
																{
																	r15.Read();
																	if(r15.Value != null)
																		districts.ratio = System.Convert.ToSingle(r15.Value.ToString());
																}
																else if(r15.Value.ToString()=="best")
																{
																	r15.Read();
																	if(r15.Value != null)
																		districts.best = System.Convert.ToSingle(r15.Value.ToString());
																}
																else if(r15.Value.ToString()=="distance")
																{
																	r15.Read();
																	if(r15.Value != null)
																		districts.distance = System.Convert.ToSingle(r15.Value.ToString());
																}
																else if(r15.Value.ToString()=="district")
																{
																	r15.Read();
																	if(r15.Token.ToString()=="ObjectStart")
																	{
																		while(r15.Read() && r15.Token.ToString() != "ObjectEnd")
																		{
																			if(r15.Token.ToString() == "PropertyName" && r15.Value.ToString()=="name")
																			{
																				r15.Read();
																				// Any non-null name value is stored as text.
																				if(r15.Value != null)
																					districts.district = r15.Value.ToString();
																			}
																		}
																	}
																}
															}
														}
														if(districts != null)
														{
															districts.setMode();
														}
														// District entries and player entries share the all
														// list, in the order they appear in the text.
														globalLeaderboard.all.Add(districts);
													}	
												}
											}
										}
										else if(r15.Value.ToString()== "level" ||
										        r15.Value.ToString()== "rp"    ||
										        r15.Value.ToString()== "wins"  ||
										        r15.Value.ToString()== "played"||
										        r15.Value.ToString()== "score" ||
										        r15.Value.ToString()== "ratio" ||
										        r15.Value.ToString()== "personal-best-incr" ||
										        r15.Value.ToString()== "personal-best-decr" ||
										        r15.Value.ToString()== "distance-incr" ||
										        r15.Value.ToString()== "distance-decr")
										{	
											r15.Read();
											if(r15.Token.ToString()=="ObjectStart")
											{
												while(r15.Read() && r15.Token.ToString() != "ObjectEnd")
												{
													// Only the all array of each named board is read;
													// other keys inside a board are passed over.
													if(r15.Token.ToString() == "PropertyName" && r15.Value.ToString()=="all")
													{	
														r15.Read();
														if(r15.Token.ToString()=="ArrayStart")
														{
															while(r15.Read() && r15.Token.ToString() != "ArrayEnd")
															{
																if(r15.Token.ToString()=="ObjectStart")
																{	
																	if(globalLeaderboard.all == null)
																		globalLeaderboard.all = new System.Collections.Generic.List<PB_Score>();
																	PB_Score leaders = new PB_Score();
																	while(r15.Read() && r15.Token.ToString() != "ObjectEnd")
																	{
																		if(r15.Token.ToString() == "PropertyName")
																		{
																			if(r15.Value.ToString() == "rank")
																			{
																				r15.Read();
																				if(r15.Value != null)
																					leaders.rank = System.Convert.ToInt32(r15.Value.ToString());
																			}
																			else if(r15.Value.ToString()=="level")
																			{
																				r15.Read();
																				if(r15.Value != null)
																					leaders.level = System.Convert.ToInt32(r15.Value.ToString());
																			}
																			else if(r15.Value.ToString()=="wins")
																			{
																				r15.Read();
																				if(r15.Value != null)
																					leaders.wins = System.Convert.ToInt32(r15.Value.ToString());
																			}
																			else if(r15.Value.ToString()=="played")
																			{
																				r15.Read();
																				if(r15.Value != null)
																					leaders.played = System.Convert.ToInt32(r15.Value.ToString());
																			}
																			else if(r15.Value.ToString()=="rp")
																			{
																				r15.Read();
																				if(r15.Value != null)
																					leaders.rp = System.Convert.ToSingle(r15.Value.ToString());
																			}
																			else if(r15.Value.ToString()=="ratio")
																			{
																				r15.Read();
																				if(r15.Value != null)
																					leaders.ratio = System.Convert.ToSingle(r15.Value.ToString());
																			}
																			else if(r15.Value.ToString()=="best")
																			{
																				r15.Read();
																				if(r15.Value != null)
																					leaders.best = System.Convert.ToSingle(r15.Value.ToString());
																			}
																			else if(r15.Value.ToString()=="distance")
																			{
																				r15.Read();
																				if(r15.Value != null)
																					leaders.distance = System.Convert.ToSingle(r15.Value.ToString());
																			}
																			else if(r15.Value.ToString() == "user")
																			{
																				r15.Read();
																				if(r15.Token.ToString()=="ObjectStart")
																				{
																					while(r15.Read() && r15.Token.ToString() != "ObjectEnd")
																					{
																						if(r15.Token.ToString() == "PropertyName" && r15.Value.ToString()=="attribs")
																						{
																							r15.Read();
																							if(r15.Token.ToString()=="ObjectStart")
																							{
																								while(r15.Read() && r15.Token.ToString() != "ObjectEnd")
																								{
																									if(r15.Token.ToString() == "PropertyName")
																									{
																										if(r15.Value.ToString() == "first_name")
																										{	
																											r15.Read();
																											if(r15.Token.ToString()=="String" && r15.Value != null)
																												leaders.first_name = r15.Value.ToString();
																										}
																										else if(r15.Value.ToString() == "last_name")
																										{
																											r15.Read();
																											if(r15.Token.ToString()=="String" && r15.Value != null)
																												leaders.last_name = r15.Value.ToString();
																										}
																										else if(r15.Value.ToString() == "deviceid")
																										{
																											r15.Read();
																											if(r15.Token.ToString()=="String" && r15.Value != null)
																												leaders.deviceId = r15.Value.ToString();
																										}
																										else if(r15.Value.ToString() == "fbid")
																										{
																											r15.Read();
																											if(r15.Token.ToString()=="String" && r15.Value != null)
																												leaders.fbId = r15.Value.ToString();
																										}
																										else if(r15.Value.ToString() == "email")
																										{
																											r15.Read();
																											if(r15.Token.ToString()=="String" && r15.Value != null)
																											{}
																										}
																										else if(r15.Value.ToString() == "district")
																										{
																											r15.Read();
																											if(r15.Token.ToString()=="String" && r15.Value != null)
																												leaders.district = r15.Value.ToString();
																										}
																										else if(r15.Value.ToString() == "picture_url")
																										{
																											r15.Read();
																											if(r15.Token.ToString()=="String" && r15.Value != null)
																												leaders.icon_url = r15.Value.ToString();
																										}
																										else
																										{
																											// Unknown attribs keys are read past so the loop
																											// stays on keys; they are not stored on the entry.
																											string key  = r15.Value.ToString();
																											r15.Read();
																											if(r15.Value != null)
																											{}
																										}
																									}
																								}
																							}
																						}
																					}
																					if(leaders != null)
																					{
																						leaders.setMode();
																					}
																				}
																			}
																		}
																	}
																	// The entry is added after its object ends, even if
																	// no user object came with it.
																	globalLeaderboard.all.Add(leaders);
																}	
															}
														}
													}
												}
											}
										}
									}
								}
							}
						}
					}
				}
				// globalLeaderboard exists only when leaderboards was an object.
				if(data == null && globalLeaderboard != null)
					data =globalLeaderboard;
				break;
			case PlayblazerRequest.PB_PUBLISH_MESSAGE:
				data = getCommonResponse(jsonString);
				break;
			case PlayblazerRequest.PB_SET_PROFILE_SCORES:
				// Setting profile scores returns the scores the server echoes, tagged with this
				// request's index.
				LitJson.JsonReader r17 = new LitJson.JsonReader(jsonString);
				bool bFoundError17 = false;
				
				PB_ProfileScore profScore17 = null;
				
				while(!bFoundError17 && r17.Read())
				{
					if(r17.Token.ToString() == "PropertyName")
					{
						
						if(r17.Value.ToString() == "status")
						{
							Hashtable ht = getStatusErrorResponse(r17);
							if(ht!=null)
							{
								bFoundError17 = true;
								data = ht;
							}
							else
							{
								if(profScore17 == null)
									profScore17 = new PB_ProfileScore();
								// request_index is copied from the index field only when a
								// successful status is seen, whether it comes before or after
								// profile_scores.
								profScore17.request_index = index;
							}
						}
						else if(r17.Value.ToString() == "profile_scores" )
						{
							r17.Read();
							if(r17.Token.ToString()=="ObjectStart")
							{
								if(profScore17 == null)
									profScore17 = new PB_ProfileScore();
								
								while(r17.Read() && r17.Token.ToString() != "ObjectEnd")
								{
									if(r17.Token.ToString() == "PropertyName")
									{
										if(r17.Value.ToString()=="level")
										{
											r17.Read();
											if(r17.Token.ToString()=="Int" && r17.Value != null)
												profScore17.level = System.Convert.ToInt32(r17.Value.ToString());
										}
										else if(r17.Value.ToString()=="played")
										{
											r17.Read();
											if(r17.Token.ToString()=="Int" && r17.Value != null)
												profScore17.played = System.Convert.ToInt32(r17.Value.ToString());
										}	
										else if(r17.Value.ToString()=="wins" && r17.Value != null)
										{
											r17.Read();
											if(r17.Token.ToString()=="Int" && r17.Value != null)
												profScore17.wins = System.Convert.ToInt32(r17.Value.ToString());
										}
										else if(r17.Value.ToString()=="losses")
										{
											r17.Read();
											if(r17.Token.ToString()=="Int" && r17.Value != null)
												profScore17.losses = System.Convert.ToInt32(r17.Value.ToString());
										}			
										else if(r17.Value.ToString()=="xp")
										{
											r17.Read();
											if(r17.Value != null)
												profScore17.xp = System.Convert.ToSingle(r17.Value.ToString());
										}
										else if(r17.Value.ToString()=="hp")
										{
											r17.Read();
											if(r17.Value != null)
												profScore17.hp = System.Convert.ToSingle(r17.Value.ToString());
										}
										else if(r17.Value.ToString()=="rp")
										{
											r17.Read();
											if(r17.Value != null)
												profScore17.rp = System.Convert.ToSingle(r17.Value.ToString());
										}
										else if(r17.Value.ToString()=="level_completion")
										{
											r17.Read();
											if(r17.Value != null)
												profScore17.level_completion = System.Convert.ToSingle(r17.Value.ToString());
										}	
									}
								}
							}
						}	
					}
				}
				// An error table wins; otherwise the scores object, or null if neither an ok
				// status nor profile_scores appeared.
				if(data == null)
					data = profScore17;
				break;
			case PlayblazerRequest.PB_REGISTER_DEVICE_TOKEN:
				data = getCommonResponse(jsonString);
				break;
			case PlayblazerRequest.PB_UN_REGISTER_DEVICE_TOKEN:
				data = getCommonResponse(jsonString);
				break;
			case PlayblazerRequest.PB_GET_CURRENT_TIME:
				// The current time comes back as a Hashtable with status, type, extraInfo when
				// present, and timestamp and time_str when sent.
				LitJson.JsonReader r21 = new LitJson.JsonReader(jsonString);
				bool bFoundError21 = false;
				
				Hashtable current_time_ht = new Hashtable();
				
				while(!bFoundError21 && r21.Read())
				{
					if(r21.Token.ToString() == "PropertyName")
					{
						
						if(r21.Value.ToString() == "status")
						{
							Hashtable ht = getStatusErrorResponse(r21);
							if(ht!=null)
							{
								bFoundError21 = true;
								data = ht;
							}
							else
							{
								current_time_ht.Add("status", "ok");
								current_time_ht.Add("type", PlayblazerRequestError.PB_NO_ERROR);
								if(extraInfo != null)
									current_time_ht.Add("extraInfo",extraInfo);
							}
						}
						else if(r21.Value.ToString() == "timestamp")
						{
							// timestamp is stored as a long; a second timestamp key would make Add
							// throw.
							r21.Read();
							if(r21.Value != null)
								current_time_ht.Add("timestamp",System.Convert.ToInt64(r21.Value.ToString()));
						}
						else if(r21.Value.ToString() == "time_str")
						{
							r21.Read();
							if(r21.Value != null)
								current_time_ht.Add("time_str",r21.Value.ToString());
						}
					}
				}
				// The table is returned even when empty, so a reply without status or time keys
				// yields an empty Hashtable.
				if(data == null)
					data = current_time_ht;
				break;
			case PlayblazerRequest.PB_GET_PROFILE_SCORES:
				// Getting profile scores is parsed exactly like setting them, including the
				// request_index tag.
				LitJson.JsonReader r22 = new LitJson.JsonReader(jsonString);
				bool bFoundError22 = false;
				
				PB_ProfileScore profScore22 = null;
				
				while(!bFoundError22 && r22.Read())
				{
					if(r22.Token.ToString() == "PropertyName")
					{
						
						if(r22.Value.ToString() == "status")
						{
							Hashtable ht = getStatusErrorResponse(r22);
							if(ht!=null)
							{
								bFoundError22 = true;
								data = ht;
							}
							else
							{
								if(profScore22 == null)
									profScore22 = new PB_ProfileScore();
								profScore22.request_index = index;
							}
						}
						else if(r22.Value.ToString() == "profile_scores" )
						{
							r22.Read();
							if(r22.Token.ToString()=="ObjectStart")
							{
								if(profScore22 == null)
									profScore22 = new PB_ProfileScore();
								
								while(r22.Read() && r22.Token.ToString() != "ObjectEnd")
								{
									if(r22.Token.ToString() == "PropertyName")
									{
										if(r22.Value.ToString()=="level")
										{
											r22.Read();
											if(r22.Token.ToString()=="Int" && r22.Value != null)
												profScore22.level = System.Convert.ToInt32(r22.Value.ToString());
										}
										else if(r22.Value.ToString()=="played")
										{
											r22.Read();
											if(r22.Token.ToString()=="Int" && r22.Value != null)
												profScore22.played = System.Convert.ToInt32(r22.Value.ToString());
										}	
										else if(r22.Value.ToString()=="wins" && r22.Value != null)
										{
											r22.Read();
											if(r22.Token.ToString()=="Int" && r22.Value != null)
												profScore22.wins = System.Convert.ToInt32(r22.Value.ToString());
										}
										else if(r22.Value.ToString()=="losses")
										{
											r22.Read();
											if(r22.Token.ToString()=="Int" && r22.Value != null)
												profScore22.losses = System.Convert.ToInt32(r22.Value.ToString());
										}			
										else if(r22.Value.ToString()=="xp")
										{
											r22.Read();
											if(r22.Value != null)
												profScore22.xp = System.Convert.ToSingle(r22.Value.ToString());
										}
										else if(r22.Value.ToString()=="hp")
										{
											r22.Read();
											if(r22.Value != null)
												profScore22.hp = System.Convert.ToSingle(r22.Value.ToString());
										}
										else if(r22.Value.ToString()=="rp")
										{
											r22.Read();
											if(r22.Value != null)
												profScore22.rp = System.Convert.ToSingle(r22.Value.ToString());
										}
										
										else if(r22.Value.ToString()=="level_completion")
										{
											r22.Read();
											if(r22.Value != null)
												profScore22.level_completion = System.Convert.ToSingle(r22.Value.ToString());
										}	
									}
								}
							}
						}	
					}
				}
				if(data == null)
					data = profScore22;
				break;
			case PlayblazerRequest.PB_POST_NOTIFICATION:
				data =  getCommonResponse(jsonString);
				break;
			case PlayblazerRequest.PB_GET_LEAGUE_TIME:
				// League time reads the league's id and times and the time remaining, split into
				// days, hours, minutes and seconds plus total_seconds.
				LitJson.JsonReader r25 = new LitJson.JsonReader(jsonString);
				bool bFoundError25 = false;
				
				PB_LeagueTime leagueTime = null;
				
				while(!bFoundError25 && r25.Read())
				{
					if(r25.Token.ToString() == "PropertyName")
					{
						
						if(r25.Value.ToString() == "status")
						{
							Hashtable ht = getStatusErrorResponse(r25);
							if(ht!=null)
							{
								bFoundError25 = true;
								data = ht;
							}
							else
							{
								// A successful status alone produces an empty PB_LeagueTime.
								if(leagueTime == null)
									leagueTime = new PB_LeagueTime();
							}
						}
						else if(r25.Value.ToString() == "league")
						{	
							r25.Read();
							if(r25.Token.ToString() == "ObjectStart")
							{
								if(leagueTime == null)
									leagueTime = new PB_LeagueTime();
								while(r25.Read() && r25.Token.ToString() != "ObjectEnd")
								{
									if(r25.Token.ToString() == "PropertyName")
									{
										if(r25.Value.ToString() == "league_id" )
										{	
											r25.Read();
											if(r25.Value != null)
												leagueTime.league_id = System.Convert.ToInt32(r25.Value.ToString());
										}
										else if(r25.Value.ToString() == "start_time")
										{
											r25.Read();
											if(r25.Token.ToString()=="String" && r25.Value != null)
												leagueTime.start_time = r25.Value.ToString();
										}
										else if(r25.Value.ToString() == "end_time" )
										{	
											r25.Read();
											if(r25.Token.ToString()=="String" && r25.Value != null)
												leagueTime.end_time = r25.Value.ToString();
										}	
										else if(r25.Value.ToString() == "start_time_timestamp")
										{	
											// Timestamps go through Convert.ToInt64, while
											// league_id and the remaining-time parts go through
											// Convert.ToInt32.
											r25.Read();
											if(r25.Value != null)
												leagueTime.start_timeStamp = System.Convert.ToInt64(r25.Value.ToString());
										}
										else if(r25.Value.ToString()=="end_time_timestamp")
										{	
											r25.Read();
											if(r25.Value != null)
												leagueTime.end_timeStamp = System.Convert.ToInt64(r25.Value.ToString());
										}											
									}
								}
							}
						}	
						else if(r25.Value.ToString() == "time_remaining")
						{	
							r25.Read();
							if(r25.Token.ToString() == "ObjectStart")
							{
								if(leagueTime == null)
									leagueTime = new PB_LeagueTime();
								while(r25.Read() && r25.Token.ToString() != "ObjectEnd")
								{
									if(r25.Token.ToString() == "PropertyName")
									{
										if(r25.Value.ToString() == "seconds" )
										{	
											r25.Read();
											if(r25.Value != null)
												leagueTime.seconds = System.Convert.ToInt32(r25.Value.ToString());
										}
										else if(r25.Value.ToString() == "hours")
										{
											r25.Read();
											if(r25.Value != null)
												leagueTime.hours = System.Convert.ToInt32(r25.Value.ToString());
										}
										else if(r25.Value.ToString() == "minutes" )
										{	
											r25.Read();
											if(r25.Value != null)
												leagueTime.minutes = System.Convert.ToInt32(r25.Value.ToString());
										}	
										else if(r25.Value.ToString() == "days")
										{	
											r25.Read();
											if(r25.Value != null)
												leagueTime.days = System.Convert.ToInt32(r25.Value.ToString());
										}
										else if(r25.Value.ToString()=="total_seconds")
										{	
											r25.Read();
											if(r25.Value != null)
												leagueTime.total_seconds = System.Convert.ToInt32(r25.Value.ToString());
										}											
									}
								}
							}
						}								
					}
				}
				if(data == null)
					data = leagueTime;
				break;
			case PlayblazerRequest.PB_GET_WALLET_CURRENCY:
				// The wallet query returns the table from getRequestResponseOk with currency
				// added.
				LitJson.JsonReader r26 = new LitJson.JsonReader(jsonString);
				bool bFoundError26 = false;
				
				Hashtable resp_ht_26 = null;
				
				while(!bFoundError26 && r26.Read())
				{
					if(r26.Token.ToString() == "PropertyName")
					{						
						if(r26.Value.ToString() == "status")
						{
							// A null result means no error. The ok table from getRequestResponseOk,
							// made here or by a wallet key that came first, receives the currency.
							Hashtable ht = getStatusErrorResponse(r26);
							if(ht!=null)
							{
								bFoundError26 = true;
								data = ht;
							}
							else if(resp_ht_26 == null)
							{
								resp_ht_26 = getRequestResponseOk(request,extraInfo);
							}
						}
						else if(r26.Value.ToString() == "wallet" )
						{
							if(resp_ht_26 == null)
								resp_ht_26 = getRequestResponseOk(request,extraInfo);
							r26.Read();
							if(r26.Token.ToString()=="ObjectStart")
							{
								while(r26.Read() && r26.Token.ToString() != "ObjectEnd")
								{
									if(r26.Token.ToString() == "PropertyName" && r26.Value.ToString() == "currency" )
									{
										r26.Read();
										if(r26.Value != null)
										{
											// currency is added as the value's text, not converted
											// to a number; a second currency key would make Add
											// throw.
											resp_ht_26.Add("currency",r26.Value.ToString());
										}
									}
								}
							}
						}
					}
				}
				if(data == null)
					data = resp_ht_26;
				break;
			// The credit case has no statements and falls through into the debit case, so both
			// parse updated_wallet the same way.
			case PlayblazerRequest.PB_CREDIT_WALLET_CURRENCY:
				
			case PlayblazerRequest.PB_DEBIT_WALLET_CURRENCY:
				LitJson.JsonReader r27 = new LitJson.JsonReader(jsonString);
				bool bFoundError27 = false;
				
				Hashtable resp_ht_27 = null;
				
				while(!bFoundError27 && r27.Read())
				{
					if(r27.Token.ToString() == "PropertyName")
					{						
						if(r27.Value.ToString() == "status")
						{
							Hashtable ht = getStatusErrorResponse(r27);
							if(ht!=null)
							{
								bFoundError27 = true;
								data = ht;
							}
							else if(resp_ht_27 == null)
							{
								resp_ht_27 = getRequestResponseOk(request,extraInfo);
							}
						}
						else if(r27.Value.ToString() == "updated_wallet" )
						{
							if(resp_ht_27 == null)
								resp_ht_27 = getRequestResponseOk(request,extraInfo);
							r27.Read();
							if(r27.Token.ToString()=="ObjectStart")
							{
								while(r27.Read() && r27.Token.ToString() != "ObjectEnd")
								{
									if(r27.Token.ToString() == "PropertyName" && r27.Value.ToString() == "currency" )
									{
										r27.Read();
										if(r27.Value != null)
										{
											// Here too currency is stored as text.
											resp_ht_27.Add("currency",r27.Value.ToString());
										}
									}
								}
							}
						}
					}
				}
				if(data == null)
					data = resp_ht_27;
				break;
			case PlayblazerRequest.PB_DELETE_SESSION:
				data =  getCommonResponse(jsonString);
				break;
			case PlayblazerRequest.PB_BULK_DELETE_SESSIONS:
				// Bulk delete works out which of the sent session ids were deleted. extraInfo
				// holds the sent ids as a JSON array of strings, and the reply gives failed_count
				// and, when non-zero, failed_requests.
				LitJson.JsonReader r28 = new LitJson.JsonReader(jsonString);
				bool bFoundError28 = false;
				
				// -1 marks that no failed_count has been read.
				int deleteTotalFailedCount = -1;

				System.Collections.Generic.List<string> bulkFailedRequestsList = null;
				
				System.Collections.Generic.List<string> deletedSessionIds = null;
				
				while(!bFoundError28 && r28.Read())
				{
					if(r28.Token.ToString() == "PropertyName")
					{
						
						if(r28.Value.ToString() == "status")
						{
							Hashtable ht = getStatusErrorResponse(r28);
							if(ht!=null)
							{
								bFoundError28 = true;
								data = ht;
							}
							else
							{
								if(deletedSessionIds == null)
								{
									// A successful status creates the result list, so an ok reply
									// without failed_count returns an empty list.
									deletedSessionIds = new System.Collections.Generic.List<string>();
								}
							}
						}
						else if(r28.Value.ToString() == "failed_count")
						{
							r28.Read();
							if(r28.Value != null)
							{
								deleteTotalFailedCount = System.Convert.ToInt32(r28.Value.ToString());	
								
								// The sent ids are parsed from extraInfo with JsonMapper each time
								// failed_count is read.
								System.Collections.Generic.List<string> origReq = LitJson.JsonMapper.ToObject<System.Collections.Generic.List<string> >(extraInfo);
								// With no failures every sent id counts as deleted. Example:
								// extraInfo ["s1","s2"] and failed_count 0 give ["s1","s2"].
								if(deleteTotalFailedCount == 0)
								{
									foreach(string sessid in origReq)
									{
										if(deletedSessionIds == null)
										{
											deletedSessionIds = new System.Collections.Generic.List<string>();
										}
										deletedSessionIds.Add(sessid);
									}	
								}
								else
								{								
									// failed_requests is read as the token right after the
									// failed_count value, so it must directly follow failed_count;
									// otherwise no failed ids are collected and the deleted list
									// is not filled from extraInfo.
									r28.Read();
									if(r28.Token.ToString()=="PropertyName" && r28.Value.ToString()=="failed_requests")
									{
										r28.Read();
										if(r28.Token.ToString()=="ArrayStart")
										{
											while(r28.Read() && r28.Token.ToString() != "ArrayEnd")
											{
												if(r28.Token.ToString()=="ObjectStart")
												{
													if(bulkFailedRequestsList == null)
													{
														bulkFailedRequestsList = new System.Collections.Generic.List<string>();
													}
													// Each failure object contributes its sess_id; the
													// error object beside it is walked but its message
													// and codes are not kept.
													while(r28.Read() && r28.Token.ToString() != "ObjectEnd")
													{
														if(r28.Token.ToString() == "PropertyName")
														{
															if(r28.Value.ToString()=="sess_id")
															{
																r28.Read();
																if(r28.Value != null)
																{
																	string sessid = r28.Value.ToString();
																	bulkFailedRequestsList.Add(sessid);
																}
															}
															else if(r28.Value.ToString()=="error")
															{
																if(r28.Token.ToString()=="PropertyName" && r28.Value.ToString()=="error")
																{
																	r28.Read();
																	if(r28.Token.ToString()=="ObjectStart")
																	{
																		while(r28.Read() && r28.Token.ToString() != "ObjectEnd")
																		{
																			if(r28.Token.ToString() == "PropertyName")
																			{
																				if(r28.Value.ToString()=="message")
																				{
																					r28.Read();
																					if(r28.Token.ToString()=="String")
																					{
																						//what failed
																					}
																				}
																				else if(r28.Value.ToString()=="code")
																				{
																					r28.Read();
																					if(r28.Token.ToString()=="Int" && r28.Value != null)
																					{
																						//code of failure
																					}
																				}	
																				else if(r28.Value.ToString()=="code_str")
																				{
																					r28.Read();
																					if(r28.Token.ToString()=="String" && r28.Value != null)
																					{
																						//code_str
																					}
																				}										
																			}
																		}
																	}
																}
																
															}
														}
													}
												}
											}
										}
									}
																
									// The result holds the sent ids that are not listed as failed.
									// For example, sent [a,b,c] with failed [b] returns [a,c].
									if(bulkFailedRequestsList != null)
									{								
										foreach(string sessid in origReq)
										{
											bool bFailedOnServer = false;
											// Linear search of the failed ids for each sent id;
											// repeated ids in extraInfo are each kept or dropped
											// the same way.
											foreach(string failedsessid in bulkFailedRequestsList)
											{
												if(sessid == failedsessid)
												{
													bFailedOnServer = true;
													break;
												}
											}
											if(!bFailedOnServer)
											{
												if(deletedSessionIds == null)
												{
													deletedSessionIds = new System.Collections.Generic.List<string>();
												}
												deletedSessionIds.Add(sessid);
											}
										}
										// The failed list is cleared and released once the
										// subtraction is done.
										bulkFailedRequestsList.Clear();
										bulkFailedRequestsList = null;
									}													
								}
								
							}
						}
					}
				}
				// The result is the deleted ids, or null when neither a successful status nor a
				// failed_count produced a list.
				if(data == null)
					data = deletedSessionIds;
				break;
			case PlayblazerRequest.PB_GET_WEEKLY_RESULTS:
				// Weekly results read league_id and a results object of totals, bet totals, and
				// lists of players won against and lost against.
				LitJson.JsonReader r29 = new LitJson.JsonReader(jsonString);
				bool bFoundError29 = false;
				
				PB_WeeklyResults weeklyRes = null;
				
				while(!bFoundError29 && r29.Read())
				{
					if(r29.Token.ToString() == "PropertyName")
					{
						
						if(r29.Value.ToString() == "status")
						{
							Hashtable ht = getStatusErrorResponse(r29);
							if(ht!=null)
							{
								bFoundError29 = true;
								data = ht;
							}
							else
							{
								if(weeklyRes == null)
									weeklyRes = new PB_WeeklyResults();
							}
						}
						else if(r29.Value.ToString() == "league_id")
						{
							if(weeklyRes == null)
								weeklyRes = new PB_WeeklyResults();
							r29.Read();
							if(r29.Value != null)
								weeklyRes.league_id = System.Convert.ToInt32(r29.Value.ToString());
						}
						else if(r29.Value.ToString() == "results")
						{
							r29.Read();
							if(r29.Token.ToString()=="ObjectStart")
							{
								if(weeklyRes == null)
									weeklyRes = new PB_WeeklyResults();
								while(r29.Read() && r29.Token.ToString() != "ObjectEnd")
								{
									if(r29.Token.ToString() == "PropertyName")
									{
										if(r29.Value.ToString()=="total_played")
										{
											// Totals go through Convert.ToInt32 and win_percentage
											// through Convert.ToSingle, none with a token check.
											r29.Read();
											if(r29.Value != null)
												weeklyRes.total_played = System.Convert.ToInt32(r29.Value.ToString());
										}
										else if(r29.Value.ToString()=="total_losses")
										{	
											r29.Read();
											if(r29.Value != null)
												weeklyRes.total_losses = System.Convert.ToInt32(r29.Value.ToString());
										}
										else if(r29.Value.ToString()=="total_wins")
										{	
											r29.Read();
											if(r29.Value != null)
												weeklyRes.total_wins = System.Convert.ToInt32(r29.Value.ToString());
										}
										else if(r29.Value.ToString()=="total_oppn")
										{	
											r29.Read();
											if(r29.Value != null)
												weeklyRes.total_oppn = System.Convert.ToInt32(r29.Value.ToString());
										}
										else if(r29.Value.ToString()=="win_percentage")
										{
											r29.Read();
											if(r29.Value != null)
												weeklyRes.win_percentage = System.Convert.ToSingle(r29.Value.ToString());
										}
										else if(r29.Value.ToString()=="bets")
										{
											r29.Read();
											if(r29.Token.ToString()=="ObjectStart")
											{
												while(r29.Read() && r29.Token.ToString() != "ObjectEnd")
												{
													if(r29.Token.ToString() == "PropertyName")
													{
														if(r29.Value.ToString()=="wins")
														{
															r29.Read();
															if(r29.Value != null)
																weeklyRes.bets_wins = System.Convert.ToInt32(r29.Value.ToString());
														}
														else if(r29.Value.ToString()=="losses")
														{
															r29.Read();
															if(r29.Value != null)
																weeklyRes.bets_losses = System.Convert.ToInt32(r29.Value.ToString());
														}
														else if(r29.Value.ToString()=="played")
														{
															r29.Read();
															if(r29.Value != null)
																weeklyRes.bets_played = System.Convert.ToInt32(r29.Value.ToString());
														}
														else if(r29.Value.ToString()=="earnings")
														{
															r29.Read();
															if(r29.Value != null)
																weeklyRes.bets_earnings = System.Convert.ToSingle(r29.Value.ToString());
														}	
														
													}						
												}
											}
										}
										else if(r29.Value.ToString()=="win_list")
										{
											r29.Read();
											if(r29.Token.ToString()=="ArrayStart")
											{
												while(r29.Read() && r29.Token.ToString() != "ArrayEnd")
												{
													if(r29.Token.ToString()=="ObjectStart")
													{
														// Each win_list element becomes a PB_User: wins is
														// stored in yourSessScore and losses in
														// session_score, with identity and profile scores
														// taken from the nested user.
														PB_User win = new PB_User();
														while(r29.Read() && r29.Token.ToString() != "ObjectEnd")
														{
															if(r29.Token.ToString() == "PropertyName")
															{
																if(r29.Value.ToString()=="wins")
																{
																	r29.Read();
																	if(r29.Value != null)
																		win.yourSessScore = System.Convert.ToInt32(r29.Value.ToString());
																}
																else if(r29.Value.ToString()=="losses")
																{
																	r29.Read();
																	if(r29.Value != null)
																		win.session_score = System.Convert.ToInt32(r29.Value.ToString());
																}
																else if(r29.Value.ToString()=="user")
																{
																	r29.Read();
																	if(r29.Token.ToString()=="ObjectStart")
																	{
																		while(r29.Read() && r29.Token.ToString() != "ObjectEnd")
																		{
																			if(r29.Token.ToString() == "PropertyName")
																			{
																				if(r29.Value.ToString()=="first_name")
																				{
																					r29.Read();
																					// first_name, last_name, fbid and picture_url are
																					// taken from any non-null value, while deviceid and
																					// district need a String token.
																					if(r29.Value != null)
																						win.first_name = r29.Value.ToString();
																				}
																				else if(r29.Value.ToString()=="last_name")
																				{
																					r29.Read();
																					if(r29.Value != null)
																						win.last_name = r29.Value.ToString();
																				}
																				else if(r29.Value.ToString()=="deviceid")
																				{
																					r29.Read();
																					if(r29.Token.ToString()=="String" && r29.Value != null)
																						win.deviceId = r29.Value.ToString();
																				}																				
																				else if(r29.Value.ToString()=="fbid")
																				{
																					r29.Read();
																					if(r29.Value != null)
																						win.fbId = r29.Value.ToString();
																				}
																				else if(r29.Value.ToString()=="picture_url")
																				{
																					r29.Read();
																					if(r29.Value != null)
																						win.icon_url = r29.Value.ToString();
																				}
																				else if(r29.Value.ToString()=="district")
																				{
																					r29.Read();
																					if(r29.Token.ToString()=="String" && r29.Value != null)
																						win.district = r29.Value.ToString();
																				}
																				else if(r29.Value.ToString()=="profile_scores")
																				{
																					r29.Read();
																					if(r29.Token.ToString()=="ObjectStart")
																					{
																						while(r29.Read() && r29.Token.ToString() != "ObjectEnd")
																						{
																							if(r29.Token.ToString() == "PropertyName")
																							{
																								if(r29.Value.ToString()=="level")
																								{
																									r29.Read();
																									if(r29.Token.ToString()=="Int" && r29.Value != null)
																										win.level = System.Convert.ToInt32(r29.Value.ToString());
																								}
																								else if(r29.Value.ToString()=="played")
																								{
																									r29.Read();
																									if(r29.Token.ToString()=="Int" && r29.Value != null)
																										win.played = System.Convert.ToInt32(r29.Value.ToString());
																								}	
																								else if(r29.Value.ToString()=="wins" && r29.Value != null)
																								{
																									r29.Read();
																									if(r29.Token.ToString()=="Int" && r29.Value != null)
																										win.wins = System.Convert.ToInt32(r29.Value.ToString());
																								}
																								else if(r29.Value.ToString()=="losses")
																								{
																									r29.Read();
																									if(r29.Token.ToString()=="Int" && r29.Value != null)
																										win.losses = System.Convert.ToInt32(r29.Value.ToString());
																								}			
																								else if(r29.Value.ToString()=="xp")
																								{
																									r29.Read();
																									if(r29.Value != null)
																										win.xp = System.Convert.ToSingle(r29.Value.ToString());
																								}
																								else if(r29.Value.ToString()=="hp")
																								{
																									r29.Read();
																									if(r29.Value != null)
																										win.hp = System.Convert.ToSingle(r29.Value.ToString());
																								}
																								else if(r29.Value.ToString()=="rp")
																								{
																									r29.Read();
																									if(r29.Value != null)
																										win.rp = System.Convert.ToSingle(r29.Value.ToString());
																								}
																								else if(r29.Value.ToString()=="level_completion")
																								{
																									r29.Read();
																									if(r29.Value != null)
																									{}
																								}	
																							}
																						}
																					}
																				}
																				
																			}
																		}
																		if(win != null)
																		{
																			// setMode runs after the user object closes.
																			win.setMode();
																		}
																	}
																}
															}
														}
														if(win != null)
														{
															// win_list is created with the first element, and
															// every element is added.
															if(weeklyRes.win_list == null)
																weeklyRes.win_list = new System.Collections.Generic.List<PB_User>();
															weeklyRes.win_list.Add(win);
														}
													}
												}
											}
											
										}
										else if(r29.Value.ToString()=="loss_list")
										{
											r29.Read();
											if(r29.Token.ToString()=="ArrayStart")
											{
												while(r29.Read() && r29.Token.ToString() != "ArrayEnd")
												{
													if(r29.Token.ToString()=="ObjectStart")
													{
														// loss_list elements are parsed exactly like
														// win_list elements.
														PB_User loss = new PB_User();
														while(r29.Read() && r29.Token.ToString() != "ObjectEnd")
														{
															if(r29.Token.ToString() == "PropertyName")
															{
																if(r29.Value.ToString()=="wins")
																{
																	r29.Read();
																	if(r29.Value != null)
																		loss.yourSessScore = System.Convert.ToInt32(r29.Value.ToString());
																}
																else if(r29.Value.ToString()=="losses")
																{
																	r29.Read();
																	if(r29.Value != null)
																		loss.session_score = System.Convert.ToInt32(r29.Value.ToString());
																}
																else if(r29.Value.ToString()=="user")
																{
																	r29.Read();
																	if(r29.Token.ToString()=="ObjectStart")
																	{
																		while(r29.Read() && r29.Token.ToString() != "ObjectEnd")
																		{
																			if(r29.Token.ToString() == "PropertyName")
																			{
																				if(r29.Value.ToString()=="first_name")
																				{
																					r29.Read();
																					if(r29.Value != null)
																						loss.first_name = r29.Value.ToString();
																				}
																				else if(r29.Value.ToString()=="last_name")
																				{
																					r29.Read();
																					if(r29.Value != null)
																						loss.last_name = r29.Value.ToString();
																				}
																				else if(r29.Value.ToString()=="deviceid")
																				{
																					r29.Read();
																					if(r29.Token.ToString()=="String" && r29.Value != null)
																						loss.deviceId = r29.Value.ToString();
																				}																				
																				else if(r29.Value.ToString()=="fbid")
																				{
																					r29.Read();
																					if(r29.Value != null)
																						loss.fbId = r29.Value.ToString();
																				}
																				else if(r29.Value.ToString()=="picture_url")
																				{
																					r29.Read();
																					if(r29.Value != null)
																						loss.icon_url = r29.Value.ToString();
																				}
																				else if(r29.Value.ToString()=="district")
																				{
																					r29.Read();
																					if(r29.Token.ToString()=="String" && r29.Value != null)
																						loss.district = r29.Value.ToString();
																				}
																				else if(r29.Value.ToString()=="profile_scores")
																				{
																					r29.Read();
																					if(r29.Token.ToString()=="ObjectStart")
																					{
																						while(r29.Read() && r29.Token.ToString() != "ObjectEnd")
																						{
																							if(r29.Token.ToString() == "PropertyName")
																							{
																								if(r29.Value.ToString()=="level")
																								{
																									r29.Read();
																									if(r29.Token.ToString()=="Int" && r29.Value != null)
																										loss.level = System.Convert.ToInt32(r29.Value.ToString());
																								}
																								else if(r29.Value.ToString()=="played")
																								{
																									r29.Read();
																									if(r29.Token.ToString()=="Int" && r29.Value != null)
																										loss.played = System.Convert.ToInt32(r29.Value.ToString());
																								}	
																								else if(r29.Value.ToString()=="wins" && r29.Value != null)
																								{
																									r29.Read();
																									if(r29.Token.ToString()=="Int" && r29.Value != null)
																										loss.wins = System.Convert.ToInt32(r29.Value.ToString());
																								}
																								else if(r29.Value.ToString()=="losses")
																								{
																									r29.Read();
																									if(r29.Token.ToString()=="Int" && r29.Value != null)
																										loss.losses = System.Convert.ToInt32(r29.Value.ToString());
																								}			
																								else if(r29.Value.ToString()=="xp")
																								{
																									r29.Read();
																									if(r29.Value != null)
																										loss.xp = System.Convert.ToSingle(r29.Value.ToString());
																								}
																								else if(r29.Value.ToString()=="hp")
																								{
																									r29.Read();
																									if(r29.Value != null)
																										loss.hp = System.Convert.ToSingle(r29.Value.ToString());
																								}
																								else if(r29.Value.ToString()=="rp")
																								{
																									r29.Read();
																									if(r29.Value != null)
																										loss.rp = System.Convert.ToSingle(r29.Value.ToString());
																								}
																								else if(r29.Value.ToString()=="level_completion")
																								{
																									r29.Read();
																									if(r29.Value != null)
																									{}
																								}	
																							}
																						}
																					}
																				}																				
																			}
																		}
																		if(loss != null)
																		{
																			loss.setMode();
																		}
																	}
																}
															}
														}
														if(loss != null)
														{
															if(weeklyRes.loss_list == null)
																weeklyRes.loss_list = new System.Collections.Generic.List<PB_User>();
															weeklyRes.loss_list.Add(loss);
														}
													}
												}
											}
										}
									}
								}
							}
						}
					}
				}
				// weeklyRes is null unless an ok status, league_id or results appeared.
				if(data == null)
					data = weeklyRes;
				break;
				
			case PlayblazerRequest.PB_SEND_GIFT_REQUEST:
				data =  getCommonResponse(jsonString);
				break;
				
			case PlayblazerRequest.PB_GET_GIFT_REQUEST_LIST:
				// The gift request list returns the pending requests as a list of PB_GiftRequest.
				LitJson.JsonReader r33 = new LitJson.JsonReader(jsonString);
				bool bFoundError33 = false;
				
				System.Collections.Generic.List <PB_GiftRequest> giftList = null;
				
				while(!bFoundError33 && r33.Read())
				{
					if(r33.Token.ToString() == "PropertyName")
					{						
						if(r33.Value.ToString() == "status")
						{
							Hashtable ht = getStatusErrorResponse(r33);
							if(ht!=null)
							{
								bFoundError33 = true;
								data = ht;
							}
							else
							{
								if(giftList == null)
								{
									giftList = new System.Collections.Generic.List <PB_GiftRequest>();
								}								
							}
						}
						else if(r33.Value.ToString() == "count")
						{
							r33.Read();
							if(r33.Value != null)
							{
								int giftCount = System.Convert.ToInt32(r33.Value.ToString());
								// A positive count creates the list; zero or less returns
								// getNoDataErrorResponse instead of an empty list, and break
								// leaves the outer loop at once. Example: count 0 gives the
								// no-data response even if requests follow.
								if(giftCount > 0)
								{
									if(giftList == null)
									{
										giftList = new System.Collections.Generic.List <PB_GiftRequest>();
									}						
								}
								else
								{
									bFoundError33 = true;
									data = getNoDataErrorResponse(request);
									break;
								}
							}
						}
						else if(r33.Value.ToString() == "requests")
						{
							r33.Read();
							if(r33.Token.ToString()=="ArrayStart")
							{
								while(r33.Read() && r33.Token.ToString() != "ArrayEnd")
								{
									if(r33.Token.ToString()=="ObjectStart")
									{
										// Each element becomes a PB_GiftRequest filled from id,
										// extra, expiry_time and user.
										PB_GiftRequest giftRequest =  new PB_GiftRequest();
										while(r33.Read() && r33.Token.ToString() != "ObjectEnd")
										{
											if(r33.Token.ToString() == "PropertyName")
								            {
												// Every key name of a request element is written to
												// the debug log.
												PlayblazerManager.PB_DebugLog("gift prop := " + r33.Value.ToString()); 
												if(r33.Value.ToString() == "id")
												{
													r33.Read();
													if(r33.Token.ToString()=="String" && r33.Value != null)
													{
														giftRequest.giftId = r33.Value.ToString();
													}
												}
												else if(r33.Value.ToString()=="extra")
												{
													r33.Read();
													if(r33.Token.ToString()=="ObjectStart")
													{
														while(r33.Read() && r33.Token.ToString() != "ObjectEnd")
														{
															if(r33.Token.ToString() == "PropertyName")
															{
																// extra.gift names the gift; other extra keys are
																// kept as text in custom.
																if(r33.Value.ToString()== "gift")
																{
																	r33.Read();
																	if(r33.Value != null)
																	{
																		giftRequest.gift = r33.Value.ToString();
																	}
																}
																else
																{
																	string key = r33.Value.ToString();
																	r33.Read();
																	if(r33.Value != null)
																	{
																		if(giftRequest.custom == null)
																			giftRequest.custom = new Hashtable();
																		giftRequest.custom.Add(key, r33.Value.ToString());
																	}
																}
															}
														}	
													}
												}
												else if(r33.Value.ToString() == "expiry_time")
												{
													r33.Read();
													if(r33.Token.ToString()=="ObjectStart")
													{
														while(r33.Read() && r33.Token.ToString() != "ObjectEnd")
														{
															if(r33.Token.ToString() == "PropertyName")
															{
																if(r33.Value.ToString()== "timestamp")
																{
																	r33.Read();
																	if(r33.Value != null)
																	{
																		giftRequest.expiry_timestamp = System.Convert.ToInt64(r33.Value.ToString());
																	}
																}
																else if(r33.Value.ToString()=="time_str")
																{
																	r33.Read();
																	if(r33.Value != null)
																	{
																		giftRequest.expiry_time_str = r33.Value.ToString();
																	}
																}
															}
														}	
													}													
												}
												else if(r33.Value.ToString() == "user")
												{
													r33.Read();
													if(r33.Token.ToString()=="ObjectStart")
													{
														while(r33.Read() && r33.Token.ToString() != "ObjectEnd")
														{
															if(r33.Token.ToString() == "PropertyName")
															{
																// The sender's identity keys sit flat under user
																// here, including mode; unknown keys go to extra.
																if(r33.Value.ToString()== "fbid")
																{
																	r33.Read();
																	if(r33.Token.ToString()=="String" && r33.Value != null)
																	{
																		giftRequest.fbId = r33.Value.ToString();
																	}
																}
																else if(r33.Value.ToString()=="deviceid")
																{
																	r33.Read();
																	if(r33.Token.ToString()=="String" && r33.Value != null)
																	{
																		giftRequest.deviceId = r33.Value.ToString();
																	}
																}
																else if(r33.Value.ToString()== "mode")
																{
																	r33.Read();
																	if(r33.Token.ToString()=="String" && r33.Value != null)
																	{
																		giftRequest.mode = r33.Value.ToString();
																	}
																}
																else if(r33.Value.ToString()== "first_name")
																{
																	r33.Read();
																	if(r33.Token.ToString()=="String" && r33.Value != null)
																	{
																		giftRequest.first_name = r33.Value.ToString();
																	}
																}
																else if(r33.Value.ToString()== "last_name")
																{
																	r33.Read();
																	if(r33.Token.ToString()=="String" && r33.Value != null)
																	{
																		giftRequest.last_name = r33.Value.ToString();
																	}
																}
																else if(r33.Value.ToString()== "picture_url")
																{
																	r33.Read();
																	if(r33.Token.ToString()=="String" && r33.Value != null)
																	{
																		giftRequest.icon_url = r33.Value.ToString();
																	}
																}
																else if(r33.Value.ToString()== "district")
																{
																	r33.Read();
																	if(r33.Token.ToString()=="String" && r33.Value != null)
																	{
																		giftRequest.district = r33.Value.ToString();
																	}
																}
																else
																{
																	string key = r33.Value.ToString();
																	r33.Read();
																	if(r33.Value != null)
																	{
																		if(giftRequest.extra == null)
																			giftRequest.extra = new Hashtable();
																		giftRequest.extra.Add(key,r33.Value.ToString());
																	}		
																}													
															}
														}
														if(giftRequest != null)
														{
															// setMode runs once the user object ends.
															giftRequest.setMode();
														}
													}
												}
											}
										}
										
										// Only requests that carried an id are kept.
										if(giftRequest != null && giftRequest.giftId != null)
										{
											if(giftList == null)
											{
												giftList = new System.Collections.Generic.List <PB_GiftRequest>();
											}
											giftList.Add(giftRequest);
										}
									}
								}
							}
						}
					}
				}
				// An ok status with no requests gives an empty list; a reply with neither status
				// nor a positive count gives null.
				if(data == null)
					data = giftList;
				break;
			case PlayblazerRequest.PB_REPLY_GIFT_REQUEST:
				data =  getCommonResponse(jsonString);
				break;
			case PlayblazerRequest.PB_MIGRATE_PROFILE:
				data =  getCommonResponse(jsonString);
				break;
			}
		}
		else
		{
			// The result for null or non-JSON text comes from getParsingErrorResponse for this
			// request.
			data = getParsingErrorResponse(request);
		}
		
		// status becomes DONE after every switch path and after the parse-error path; an exception
		// thrown by a conversion leaves it unchanged, because control never reaches this line.
		status = PB_requestState.DONE;
		
		// The caller receives the case's object, an error table, or null.
		return data;
	}
}
