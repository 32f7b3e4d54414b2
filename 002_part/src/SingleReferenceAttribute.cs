/*
 * Marks a field or property saved as text by an instance method on its value and restored by a
 * static method that returns a new object, which SceneSerializer then assigns to the member.
 */
using System;

[AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
public sealed class SingleReferenceAttribute : Attribute
{
	private string mSaveFunctionName;
	
	private string mLoadFunctionName;

	/// <summary>
	/// Set only by the Type constructor; Deserialize then looks up the load method on this type
	/// instead of the member's declared type.
	/// </summary>
	private Type mObjectType;
	
	public delegate string Save();
	
	public delegate object Load(string s);
	
	public SingleReferenceAttribute(string saveFunctionName, string loadFunctionName)
	{
		this.mSaveFunctionName = saveFunctionName;
		this.mLoadFunctionName = loadFunctionName;
	}
	
	public SingleReferenceAttribute()
	{
		this.mSaveFunctionName = "Serialize";
		this.mLoadFunctionName = "Deserialize";
	}

	public SingleReferenceAttribute(Type type)
	{
		this.mSaveFunctionName = "Serialize";
		this.mLoadFunctionName = "Deserialize";
		this.mObjectType = type;
	}
	
	public string Serialize(object obj)
	{
		if (obj != null)
		{
			// Same binding as ComplexAttribute: a parameterless string-returning instance method
			// on the value.
			SingleReferenceAttribute.Save save = (SingleReferenceAttribute.Save)Delegate.CreateDelegate(typeof(SingleReferenceAttribute.Save), obj, this.mSaveFunctionName) as SingleReferenceAttribute.Save;
			return save();
		}
		UnityEngine.Debug.Log("Object trying to serialize is null");
		return "FAIL";
	}
	
	public object Deserialize(string s, Type type)
	{

		if(mObjectType != null)
			type = mObjectType;

		// Binds a static method taking a string and returning object; a missing method makes
		// CreateDelegate throw.
		SingleReferenceAttribute.Load load = (SingleReferenceAttribute.Load)Delegate.CreateDelegate(typeof(SingleReferenceAttribute.Load), type, this.mLoadFunctionName) as SingleReferenceAttribute.Load;

		return load(s);
	}
}
