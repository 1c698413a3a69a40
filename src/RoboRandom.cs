/*
 * Wraps a seedable System.Random so Initialize and Reset replay the same sequence from one stored
 * seed; Next and SampleRemove can instead draw from Unity's global generator, and Shuffle always
 * does. The seeded calls need Initialize first, since _random is null until Reset runs.
 */
using UnityEngine;
using System;

public static class RoboRandom
{
	private static int _startSeed;

	private static System.Random _random;

	public static void Initialize( int newSeed )
	{
		_startSeed = newSeed;
		Reset( );
	}

	public static void Reset( )
	{
		Debug.Log( "SEED: " + _startSeed );
		_random = new System.Random( _startSeed );
	}

	public static int Next( int num, bool useSeed = true )
	{
		return useSeed ? _random.Next( num ) : UnityEngine.Random.Range( 0, num );
	}

	public static int Range( int v1, int v2 )
	{
		if ( v2 < v1 )
		{
			int hold = v2;
			v2 = v1;
			v1 = hold;
		}

		// After the swap v1 is the inclusive lower bound and v2 the exclusive upper one, so
		// Range(5, 2) returns 2, 3 or 4.
		return _random.Next( v1, v2 );
	}

	public static float Range( float v1, float v2 )
	{
		return ( float )( v1 + ( v2 - v1 ) * _random.NextDouble( ) );
	}

	public static int[] SampleRemove( int maxNum, int numSamples, bool useSeed = false )
	{
		int[] ret = new int[ numSamples ];
		int iNumSamples = numSamples;

		// Each index i-1 is kept with probability remaining/i, and ret is filled from the back, so
		// results come out ascending; maxNum 3 with numSamples 3 keeps 2, 1, 0.
		for ( int i = maxNum; i > 0; i-- )
		{
			float prob = ( float )iNumSamples / i;
			float roll = useSeed ? ( float )_random.NextDouble( ) : UnityEngine.Random.value;
			if ( roll < prob )
				ret[ --iNumSamples ] = i - 1;

			if ( iNumSamples == 0 )
				break;
		}

		if ( iNumSamples != 0 )
			ret[ 0 ] = 0;

		return ret;
	}

	public static void Shuffle( int[] ints )
	{
		for ( int i = 0; i < ints.Length; i++ )
		{
			int hold = ints[ i ];
			int randNum = UnityEngine.Random.Range( i, ints.Length );
			ints[ i ] = ints[ randNum ];
			ints[ randNum ] = hold;
		}
	}

}
