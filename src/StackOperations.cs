/*
 * Stack helpers that remove every copy of a value while keeping the rest in order, and that push a
 * value so it appears once, on top.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public static class StackOperations <T>
{
	public static void PushExclusive( ref Stack <T> stack, T value )
	{
		RemoveAllInstances( ref stack, value );
		stack.Push( value );
	}

	public static void RemoveAllInstances( ref Stack <T> stack, T value )
	{
		Stack <T> temp = new Stack <T>();
		int cnt = stack.Count;

		for ( int i = 0; i < cnt; i++ )
		{
			T hold = stack.Pop( );

			if ( !hold.Equals( value ) )
				temp.Push( hold );
		}

		stack.Clear( );

		// Popping temp reverses the order a second time, which restores the original order.
		while ( temp.Count > 0 )
			stack.Push( temp.Pop( ) );
	}
}
