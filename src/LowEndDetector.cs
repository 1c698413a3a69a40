using UnityEngine;
using System.Text.RegularExpressions;
using System;

// LowEndDetector detects if the device is lowend or not
public class LowEndDetector
{
	// High mark for PixelRate calculation
	private const int m_highMark	= 800;
	// Medium Mark for PixelRate calculation
	private const int m_mediumMark	= 500;
    /// <summary>
    /// m_deviceType keeps HIGH until SetDevice runs.
    /// </summary>
    public static string m_calcfps = null;
	
	// m_deviceType contain DEVICETYPE
	public static DEVICETYPE m_deviceType = DEVICETYPE.HIGH;
	
	// Adreno GPU pixelrate
	private static int[] m_adrenoID			= new int[] {200, 205, 220, 225, 305, 320, 330, 420};
	/// <summary>
	/// Parallel to m_adrenoID by index, so both arrays must keep the same length and order.
	/// </summary>
	private static int[] m_adrenoPixelRate	= new int[] {245, 245, 532, 800, 800, 3200, 3600, 4000};
	
	// Mali GPU pixelrate
	private static int[] m_maliID			= new int[] {400};
	/// <summary>
	/// Parallel to m_maliID by index.
	/// </summary>
	private static int[] m_maliPixelRate	= new int[] {1600};
	
	// PowerVR GPU pixelrate
	private static int[] m_powerVRID		= new int[] {520, 530, 531, 535, 540, 543, 544, 545, 554};
	/// <summary>
	/// Parallel to m_powerVRID by index.
	/// </summary>
	private static int[] m_powerVRPixelRate	= new int[] {100, 200, 200, 400, 1000, 1000, 1000, 1000, 1000};
	
	// Tegra pixelrate
	private static int[] m_tegraID		= new int[] {2, 3, 4};
	/// <summary>
	/// Parallel to m_tegraID by index.
	/// </summary>
	private static int[] m_tegraPixelRate	= new int[] {150, 300, 500};
	
	// Extract number from name
	private static int GetIndex(string a_name, int[] a_id)
	{
		// Every run of digits in the name is tried in order, and the first one found in the id
		// table wins.
		var rx	 = new Regex(@"\d+");
		var matches = rx.Matches(a_name);
		
		foreach (Match match in matches)
		{
			string digits = match.Groups[0].ToString();
			// A number too large for int stays -1. That never matches an id, so the loop moves on
			// to the next number.
			int number = -1;
			try
			{
				number = int.Parse(digits);
			}
			catch
			{
			}
			for (int i = 0; i < a_id.Length; i++)
			{
				if(a_id[i] == number)
				{
					return i;
				}
			}
		}
		// An unknown model falls back to index 0, the weakest listed chip of that family.
		return 0;
	}
	
	// Get PixelRate of the graphic card
	private static int GetPixelRate(string a_name, int[] a_id, int[] a_rate)
	{
		int index	= GetIndex(a_name, a_id);
		return a_rate[index];
	}
	
	// Get Device type by pixelrate
	private static DEVICETYPE GetDeviceType(int a_pixelRate)
	{
		// Screen size in megapixels, for example 1280*720 gives 0.9216.
		double resolution	= Screen.width * Screen.height / 1000000.0;
		// Pixel rate per megapixel. For example, Adreno 320 at 1280x720 gives 3200/0.9216 ≈ 3472,
		// which is HIGH.
		double rate			= a_pixelRate / resolution;
		
		if (rate > m_highMark)
		{
			return DEVICETYPE.HIGH;
		}
		// A rate above 500 and up to 800 is MEDIUM.
		if (rate > m_mediumMark)
		{
			return DEVICETYPE.MEDIUM;
		}
		return DEVICETYPE.LOW;
	}
	
	// get pixelrate by graphic card name
	private static int GetPixelRate(string a_name)
	{
		// Name is lowercased in SetDevice, so these checks are case-insensitive. Only the first
		// family that matches is used.
		if(a_name.Contains("adreno"))
		{
			return GetPixelRate(a_name, m_adrenoID, m_adrenoPixelRate);
		}
		else if(a_name.Contains("sgx"))
		{
			return GetPixelRate(a_name, m_powerVRID, m_powerVRPixelRate);
		}
		else if(a_name.Contains("mali"))
		{
			return GetPixelRate(a_name, m_maliID, m_maliPixelRate);
		}
		else if(a_name.Contains("tegra"))
		{
			return GetPixelRate(a_name, m_tegraID, m_tegraPixelRate);
		}
		// An unrecognized GPU gives 0 and is then classified as LOW.
		return 0;
	}
	
	// Returns true if the graphics device name contains 540
	public static bool IsDevicePowerVR540()
	{
		// The check is case-sensitive and matches "540" anywhere in the raw device name.
		return SystemInfo.graphicsDeviceName.Contains("540") ? true : false;
	}
	
	// Check if the device has low end quality
	public static bool IsVeryLowEnd()
	{
		return m_deviceType == DEVICETYPE.LOW ? true : false;
	}
	
	// Check if the device has low end quality
	public static bool IsLowend()
	{
		return m_deviceType != DEVICETYPE.HIGH ? true : false;
	}
	
	// set the device type
	public static void SetDevice()
	{	
		string graphicsDeviceName	= string.Empty;
		graphicsDeviceName			= SystemInfo.graphicsDeviceName;
		graphicsDeviceName			= graphicsDeviceName.ToLower();
		// Depends on the current Screen size, so call it again if the resolution changes.
		m_deviceType				= GetDeviceType(GetPixelRate(graphicsDeviceName));
	}
}
