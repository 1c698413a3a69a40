/*
 * Loads a localized string table from a text resource named for the language code and looks up
 * display text by key. Assigning Lang calls Load. Load also notes whether the language is one of
 * the four that use the system font. Missing keys fall back to a visible language-and-key string
 * instead of failing.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The private constructor limits instances to the nine fields below. The implicit string
/// conversion lets them be compared with, or passed as, plain codes.
/// </summary>
public sealed class Language
{
	public static readonly Language ENGLISH_US  = new Language( "en_US" );
	public static readonly Language GERMAN_DE   = new Language( "de_DE" );
	public static readonly Language SPANISH_ES  = new Language( "es_ES" );
	public static readonly Language FRENCH_FR   = new Language( "fr_FR" );
	public static readonly Language ITALIAN_IT  = new Language( "it_IT" );
	public static readonly Language JAPANESE_JP = new Language( "ja_JP" );
	public static readonly Language KOREAN_KR   = new Language( "ko_KR" );
	public static readonly Language CHINESE_CN  = new Language( "zh_CN" );
	public static readonly Language CHINESE_TW  = new Language( "zh_TW" );

    public string Value { get; private set; }
    public static implicit operator string(Language lang){ return lang.Value; }
    private Language( string value ){ Value = value; }
};

public static class UILoc
{	
    
    private const string COMMENT_DELIMITER = "//";
    private const string VALUE_DELIMITER = "==";
    
    public static string Lang { get { return _lang; } set{ Load( value ); } }
    public static bool UsingSystemFont { get { return _usingSystemFont; } }
    
	private static string _lang;
	private static bool _usingSystemFont = false;
	
    //String dictionary for char values
    static Dictionary<string, string> stringDictionary = new Dictionary<string, string>();
    
    public static void Load( string file )
    {
        _lang = file;
		
        // The string == here compares codes through the implicit conversion, which is true for the
        // Chinese, Japanese and Korean files.
        _usingSystemFont =  file == Language.CHINESE_CN ||
                            file == Language.CHINESE_TW ||
                            file == Language.JAPANESE_JP ||
                            file == Language.KOREAN_KR;
		
        stringDictionary = new Dictionary<string, string>();
        try
        {
            int lineCount = 0;
            // A missing resource gives null, and reading its text throws, which lands in the catch
            // with an empty table.
            TextAsset txt  = (TextAsset)Resources.Load( "Localization/" + file, typeof(TextAsset) );
            System.IO.StringReader reader = new System.IO.StringReader( txt.text );
			
            while( reader.Peek() >= 0 ) 
            {
                string line = reader.ReadLine();
                // Lines starting with the comment marker, or lacking "==", are skipped. For
                // example, "Key==Text" stores Key mapped to Text.
                if( !line.StartsWith( COMMENT_DELIMITER ) && line.Contains( VALUE_DELIMITER ) )
                {
                    // Empty pieces are dropped. Text after a second "==" is ignored, and a line
                    // with an empty key or value is not stored.
                    string[] data = line.Split( new string[]{ VALUE_DELIMITER }, System.StringSplitOptions.RemoveEmptyEntries );
                    if( data.Length > 1 && data[ 0 ].Length > 0 && data[ 1 ].Length > 0)
                    { stringDictionary.Add( data[ 0 ], data[ 1 ] ); } 
                } 
                ++lineCount;
            }
			
            log( file + " Loaded OK. Read " + string.Format( "{0:n0}", lineCount ) + " lines, " + string.Format( "{0:n0}", stringDictionary.Values.Count ) + " entries found." );
			
            if( _usingSystemFont ) { log( "USING SYSTEM FONT" ); }
        }
        catch( System.Exception e )
        { error( "FAILED TO LOAD " + file + ": " + e.ToString() ); }
		
        return;
    }

    public static string Localize( string key )
    {
        // A null or empty key returns the literal "NULL" without a lookup.
        string ret = "NULL";
        if( !string.IsNullOrEmpty( key ) && !stringDictionary.TryGetValue( key, out ret ) )
        {
            // A missing key returns the language code, a dash and the key, so "Foo" under en_US
            // shows as "en_US-Foo".
            ret = _lang + "-" + key;
            warn( "'" + key + "' not found in string file" );
        }
		
        return( ret );
    }
    
	//LOGGING SHIZ
	#region debug
    private static void log( string info ){ }
    private static void warn( string info ){ }
    /// <summary>
    /// Only errors reach the Unity console. log and warn discard their text.
    /// </summary>
    private static void error( string info ){ Debug.LogError( info ); }
	#endregion
}
