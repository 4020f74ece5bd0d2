/*
 * Shuffles a list in place, Fisher–Yates style: each slot, working back from the end, swaps with a
 * random index at or before it.
 */
using System;
using System.Collections.Generic;
	
public class Shuffle
{
	public Shuffle()
	{
	}

	public static void SafeShuffle<T> (IList<T> list)  
	{  
		System.Random rnd = new System.Random();
		
		int n = list.Count;
		while (n > 1) {
			n--;
			int k = rnd.Next (n + 1);
			T value = list [k];
			list [k] = list [n];
			list [n] = value;
		}
	}

}
