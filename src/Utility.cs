using UnityEngine;
using System.Text.RegularExpressions;

public class Utility 
{
	 
	// takes string and return true if string is purely alphanumeric else returns false 
	public static bool IsAlphaNumericString(string s)
    {
        // The star lets an empty string pass. Only ASCII letters and digits match.
        Regex regx = new Regex("^[a-zA-Z0-9]*$");
        if (regx.IsMatch(s))
        {
            return true;
        }
        return false;
    }

	// takes string and return true if string is numeric else returns false
	public static bool IsNumericString(string s)
    {
        // The plus rejects an empty string. Signs and decimal points also fail.
        Regex regx = new Regex("^[0-9]+$");
        if (regx.IsMatch(s))
        {
            
            return true;
        }
        
        return false;
    }
	
	// takes string and length of desired string 
	// if string is of given length than returns true else returns false
	public static bool IsOfCorrectlength(string s,int length){
		
		if(s.Length == length)
		{
			return true;
		}
		return false;
	}
	
}
