/*
 * Interleaves two sequences into one list so that the items of one are spread evenly among the
 * items of the other. Mix keeps the argument order and places a mix item at every ratio-th
 * position. MixSpecial first swaps the sequences so that the longer one is the base, then places
 * an item of the shorter one at index 0 and at every distance-th index after it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using System.Linq;

public static class ExtensionMethods
{
	public static IEnumerable<T> Mix<T>(this IEnumerable<T> source, IEnumerable<T> mix)
	{
		T[] arraySource = source.ToArray();
		T[] arrayMix = mix.ToArray();
		
		int totalItems = source.Count() + mix.Count();
		// The ratio is the source count divided by the mix count, plus one, and Max stops a
		// division by zero. For example, 4 source items and 2 mix items give a ratio of 3, so the
		// output is s0 s1 m0 s2 s3 m1.
		int appearMixRatio = (source.Count() / Mathf.Max(1, mix.Count())) + 1;
		
		int n = 0, m = 0;
		List<T> result = new List<T>();
		for (int i = 0; i < totalItems; ++i)
		{
			int seq = i + 1;
			// Once the source is used up, the rest comes from mix, and once mix is used up, the
			// modulo test is skipped, so every item lands exactly once.
			if ((seq % appearMixRatio == 0 && m < arrayMix.Length) || n == arraySource.Length)
			{
				result.Add(arrayMix[m]);
				++m;
			}
			else
			{
				result.Add(arraySource[n]);
				++n;
			}
		}
		
		return result;
	}
	
	
	public static IEnumerable<T> MixSpecial<T>(this IEnumerable<T> first, IEnumerable<T> second)
    {
            int firstCount = first.Count(); 
            int secondCount = second.Count();
            if (firstCount < secondCount)
            {
                // the first sequence is shorter
                // so it should be interlaced with the longer one
                var buffer = first;
                first = second;
                second = buffer;
 
                firstCount = first.Count(); 
                secondCount = second.Count();
            }
 
            // For example, counts of 5 and 2 give floor(2.5)+1 = 3, so indices 0 and 3 take the
            // shorter sequence: s0 f0 f1 s1 f2 f3 f4. An empty second sequence never passes the
            // iSecond guard, so only first is copied.
            float distance = Mathf.Floor((float)firstCount / (float)secondCount) + 1; 
            int totalCount = firstCount + secondCount;
           
            var result = new List<T>(totalCount);
           
            // now the first sequence is longer
			int iFirst = 0; 
            int iSecond = 0;
            for (int index = 0; index < totalCount; ++index)
            {
                if ((index % distance) == 0 && iSecond < secondCount)
                    result.Add(second.ElementAt(iSecond++));
                else
                    result.Add(first.ElementAt(iFirst++));
            }
            return result;
    }
}
