/*
 * Static helpers that compare object arrays by the ToString text of each element, and that resize
 * or shrink arrays by copying them into a new array of the same element type.
 */
using System;

public static class ArrayHelper
{
	public static bool AreEqual(object[] A, object[] B)
	{
		if(A.Length != B.Length)
			return false;
		
		for(int count = 0; count < A.Length; count++)
			if(A[count].ToString() != B[count].ToString())
				return false;
		
		return true;
	}
	
	public static Array ReDimPreserve(Array inputArray, int newSize)
	{
		// Makes an array of the input's own array type. Copying the shorter length keeps the
		// existing items and leaves any added slots at their default value.
		Array newArray = (Array)Activator.CreateInstance(inputArray.GetType(), newSize);
		Array.Copy(inputArray, newArray, Math.Min(inputArray.Length, newArray.Length));
		return newArray;
	}
	
	public static Array RemoveElement(Array inputArray, int elementIndex)
	{
		for(int count = elementIndex; count < inputArray.GetUpperBound(0); count++)
			inputArray.SetValue(inputArray.GetValue(count + 1), count);
		
		// After shifting, the upper bound equals the new length, so one slot is dropped: length 5
		// becomes 4.
		return ReDimPreserve(inputArray, inputArray.GetUpperBound(0));
	}
}
