/*
 * Marks a field or property whose value saves and loads itself through two named instance methods,
 * by default Serialize and Deserialize, which SceneSerializer calls through this attribute.
 */
using System;

[AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
public sealed class ComplexAttribute : Attribute
{
	private string mSaveFunctionName;
	
	private string mLoadFunctionName;
	
	public delegate string Save();
	
	public delegate void Load(string s);
	
	public ComplexAttribute(string save, string load)
	{
		this.mSaveFunctionName = save;
		this.mLoadFunctionName = load;
	}
	
	public ComplexAttribute()
	{
		this.mSaveFunctionName = "Serialize";
		this.mLoadFunctionName = "Deserialize";
	}
	
	public string Serialize(object obj)
	{
		if (obj != null)
		{
			// Binds the named parameterless string-returning method on the value itself; a missing
			// or mismatched method makes CreateDelegate throw.
			ComplexAttribute.Save save = (ComplexAttribute.Save)Delegate.CreateDelegate(typeof(ComplexAttribute.Save), obj, this.mSaveFunctionName) as ComplexAttribute.Save;
			return save();
		}
		UnityEngine.Debug.LogWarning("Object trying to serialize is null");
		return "FAIL";
	}
	
	public void Deserialize(ref object obj, string s)
	{
		if(obj == null)
		{
			UnityEngine.Debug.LogWarning("s: " + s);
			UnityEngine.Debug.LogWarning("mLoadFunctionName: " + mLoadFunctionName);
			return;
		}
		// Loads into the existing object, so the member must already hold an instance.
		ComplexAttribute.Load load = (ComplexAttribute.Load)Delegate.CreateDelegate(typeof(ComplexAttribute.Load), obj, this.mLoadFunctionName) as ComplexAttribute.Load;
		load(s);
	}
}
