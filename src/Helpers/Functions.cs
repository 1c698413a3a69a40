/*
 * Shared helpers: timestamped logging, random draws of enum values, weighted random choice,
 * packing weighted objects to and from string-keyed dictionaries, a priority queue, and
 * reflection-based property serialization driven by two attributes. Random draws go through
 * RoboRandom. Serializable.Serialize turns public properties into a dictionary that
 * TestClass.TestCase passes to MiniJSON. Serializable.Deserialize writes such a dictionary back
 * only into types marked JSONSerializable, and it skips properties marked IgnoreJSONSerialize.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using Object = System.Object;

namespace Helpers {
	public class Functions {

		public static void LogMessage(string message) {
			// Prefixes the message with Time.time, the seconds since the game started.
			UnityEngine.Debug.Log("(logMessage " + Time.time + ") - " + message);
		}

		/// <summary>
		/// Get a random enum of the specified type.
		/// </summary>
		/// <typeparam name="T"></typeparam>
		/// <returns></returns>
		public static T GetRandomEnum<T>() 
		{
			var values = Enum.GetValues(typeof(T));
			return (T)values.GetValue(RoboRandom.Range(0, values.Length));
		}
	
		/// <summary>
		/// Draws num distinct enum values without replacement and can exclude the values in ignore.
		/// If num exceeds what can be drawn, the result is empty, and only the branch without
		/// ignore logs that.
		/// </summary>
		public static List<T> GetRandomEnums<T>(int num, List<T> ignore = null)
		{
			var values = Enum.GetValues(typeof(T));
			List<T> retList = new List<T>();
			
			if (ignore != null)
			{
				// The bound assumes every ignore entry is a distinct enum value. Duplicates or
				// non-members inflate the count, which can then over-draw from the remaining list.
				if (num <= values.Length - ignore.Count)
				{
					List<T> remaining = new List<T>((T[])values);	
					
					foreach (T t in ignore)
					{
						// Removes one occurrence per ignore entry; an entry not in the list has no
						// effect.
						remaining.Remove(t);						
					}
					
					for(int i = 0; i < num; i++)
					{
						int index		= RoboRandom.Range(0, remaining.Count);
						retList.Add(remaining[index]);
						// Removing the drawn entry keeps later draws distinct: with 4 values and
						// num 2, the second draw picks from the 3 left.
						remaining.RemoveAt(index);
					}
				}
			}
			else
			{
				if(num <= values.Length)
				{
					List<T> remaining = new List<T>((T[])values);	

					for(int i = 0; i < num; i++)
					{
						int index		= RoboRandom.Range(0, remaining.Count);
						retList.Add(remaining[index]);
						remaining.RemoveAt(index);
					}
				}
				else
				{
					Debug.Log("Error trying to get random enums.  Specified length is greater than the number of enums.");
				}
			}

			return retList;
		}

		/// <summary>
		/// Weighted random pick that returns default(T) for an empty list. Each object owns a run
		/// of Weight consecutive values on a cumulative scale, and the first object whose run end
		/// reaches rVal wins.
		/// </summary>
		public static T Choose<T>(List<T> list, bool useSeed = true) where T : IWeighted
		{
			if (list.Count == 0)
			{
				return default(T);
			}

			int totalWeight = 0;
			foreach (T weightedObj in list)
			{
				totalWeight += weightedObj.Weight;
			}
			
			int rVal		= RoboRandom.Next(totalWeight, useSeed);
			// Starting at -1 makes currentIndex the last value owned so far: weights 3 and 5 give
			// run ends 2 and 7, so rVal 0–2 selects the first object and 3–7 the second.
			int currentIndex		= -1;
				
			foreach (T weightedObj in list)
			{
				currentIndex += weightedObj.Weight;
				if (currentIndex >= rVal)
				{
					return weightedObj;
				}
			}
			// Reached only when rVal lies past the last run end; the first object is returned
			// then.
			return list[0];
		}
		
		public static List<WeightedObject> UnpackWeightedObjectList(Dictionary<string, Object> data)
		{
			var weightedObjList = new List<WeightedObject>();
			foreach (var entry in data)
			{
				// Each key is a weight written as a string; Int32.Parse throws on a key that is
				// not an integer.
				weightedObjList.Add(new WeightedObject(entry.Value, Int32.Parse(entry.Key)));
			}
			
			return weightedObjList;
		}
		
		public static Dictionary<string, Object> PackWeightedObjectList(List<WeightedObject> list)
		{
			var data = new Dictionary<string, Object>();
			foreach (var wObj in list)
			{
				// The weight becomes the key, so two objects with equal weight cannot both be
				// packed: Dictionary.Add throws on the repeated key.
				data.Add(wObj.Weight.ToString(), wObj.obj);
			}
			
			return data;
		}
	}

	public class WeightedObject : IWeighted
	{
		public Object obj;

		public WeightedObject(Object obj, int weight) {
			this.obj = obj;
            Weight = weight;
		}
        #region IWeighted implementation

        public int Weight
        {
            get;
            set;
        }
	    #endregion
	}

	/// <summary>
	/// Shorthand for an int-prioritised queue; Enqueue without a priority uses 0.
	/// </summary>
	public class PriorityQueue<TValue> : PriorityQueue<TValue, int> { }

	public class PriorityQueue<TValue, TPriority> where TPriority : IComparable {

		/// <summary>
		/// Holds one FIFO queue per distinct priority, kept in ascending key order; Count tracks
		/// the total items across all queues.
		/// </summary>
		SortedDictionary<TPriority, Queue<TValue>> dict = new SortedDictionary<TPriority, Queue<TValue>>();
		
		public int Count { get; private set; }
		public bool Empty { get { return Count == 0; } }
		
		public void Enqueue(TValue val) { Enqueue(val, default(TPriority)); }
		public void Enqueue(TValue val, TPriority pri) {
			++Count;
			if (!dict.ContainsKey(pri)) dict[pri] = new Queue<TValue>();
			dict[pri].Enqueue(val);
		}
		
		/// <summary>
		/// Takes from the queue of the largest priority, because the loop counts down to the last
		/// entry of the sorted dictionary. Items of equal priority leave in insertion order. Must
		/// not be called when Empty.
		/// </summary>
		public TValue Dequeue() {
			--Count;
			var pair = default(KeyValuePair<TPriority, Queue<TValue>>);
			
			int idx = dict.Count;

			foreach (var entry in dict)
			{
				if(--idx == 0)
				{
					pair = entry;
				}
			}

			// A queue that is about to lose its last item is dropped, so the last-entry scan never
			// lands on an empty queue.
			if (pair.Value.Count == 1) dict.Remove(pair.Key);
			return pair.Value.Dequeue();
		}

		/// <summary>
		/// Uses the same largest-priority scan as Dequeue, without removing anything or changing
		/// Count.
		/// </summary>
		public TValue Peek() {
			var pair = default(KeyValuePair<TPriority, Queue<TValue>>);
			int idx = dict.Count;
			foreach (var entry in dict)
			{
				if(--idx == 0)
				{
					pair = entry;
				}
			}
			return pair.Value.Peek();
		}
	}

	public class Serializable {
		public static Dictionary<string, object> Serialize<T>(T obj) {
			// Reads the properties of the static type T, so properties declared only on a derived
			// runtime type are left out.
			var props = typeof(T).GetProperties();
			var retDict	= new Dictionary<string, object>();
			
			foreach(var prop in props)
			{
				var val	= prop.GetValue(obj, null);
				// Only value types, strings and arrays are stored. Unset (null) properties are
				// skipped, other types are logged and skipped.
				if(val == null)
					continue;
				if(val.GetType().IsValueType || val.GetType() == typeof(string) || val.GetType().IsArray)
				{
					retDict.Add(prop.Name, val);
				}
				else
				{
					Debug.LogWarning("Could not serialize property: " +prop.Name);
				}
			}
			return retDict;
		}
		
		/// <summary>
		/// Writes data into obj and returns true, or returns false when T lacks JSONSerializable or
		/// a property cannot be handled; properties already written stay written.
		/// </summary>
		public static bool Deserialize<T>(Dictionary<string, object> data, ref T obj) {

			bool isJsonSerializable = false;
			var customAttribs	= typeof(T).GetCustomAttributes(true);
			foreach(Attribute customAttrib in customAttribs)
			{
				if(customAttrib is JSONSerializable)
				{
					isJsonSerializable	= true;
				}
			}

			if(!isJsonSerializable)
			{
				return false;
			}
			
			// Properties come from the runtime type, while the attribute check above uses T.
			var properties = obj.GetType().GetProperties();
			foreach (var propertyInfo in properties) {

				bool ignoreSerialization	= false;
				var attribs	= propertyInfo.GetCustomAttributes(true);
				foreach(Attribute attrib in attribs)
				{
					if(attrib is IgnoreJSONSerialize)
					{
						ignoreSerialization = true;
					}
				}
				
				if(ignoreSerialization)
				{
					continue;
				}
				
				if(data.ContainsKey(propertyInfo.Name)){
					System.Type dataType	= data[propertyInfo.Name].GetType();
					if(propertyInfo.PropertyType != dataType)
					{
						if(propertyInfo.PropertyType.IsArray)
						{
							if(dataType.IsGenericType && dataType.GetGenericTypeDefinition() == typeof(List<>))
							{
								// A List<object> from parsed JSON becomes an array of the
								// property's element type, with each element converted by
								// Convert.ChangeType.
								var objArr	= (data[propertyInfo.Name] as List<object>).ToArray();
								
								
								var retArr	= Array.CreateInstance(propertyInfo.PropertyType.GetElementType(), objArr.Length);
								
								for(int i= 0; i < objArr.Length; i++)
								{
									retArr.SetValue(Convert.ChangeType(objArr[i], propertyInfo.PropertyType.GetElementType()), i);
								}
								
								propertyInfo.SetValue(obj, retArr, null);
							}
							else
							{
								Debug.LogWarning("IT'S Not A LIST?!  It's a " + dataType.ToString() + "\nProperty: " + propertyInfo.Name);
							}
							
							continue;
						}
						// Scalar type mismatches, such as a long value for an int property, are
						// converted; a value that cannot be converted makes Convert.ChangeType
						// throw.
						var val = Convert.ChangeType(data[propertyInfo.Name], propertyInfo.PropertyType);
						propertyInfo.SetValue(obj, val, null);
					}else if(propertyInfo.PropertyType.IsValueType || propertyInfo.PropertyType == typeof(string) || propertyInfo.PropertyType.IsArray)
					{
						propertyInfo.SetValue(obj, data[propertyInfo.Name], null);
					}else{
						Debug.LogError("Failed to deserialize value for key: " + propertyInfo.Name);
						return false;
					}			
				}else{
					// A missing key leaves the property's current value in place.
					Debug.LogWarning("Failed to find value: " + propertyInfo.Name + ".  Is this a new property?");
				}
			}
			return true;
		}
	}

	[AttributeUsage(AttributeTargets.Property, AllowMultiple=false)]
	public class IgnoreJSONSerialize : Attribute
	{
	}
	
	[AttributeUsage(AttributeTargets.Class, AllowMultiple=false)]
	public class JSONSerializable : Attribute
	{
	}
	
	[JSONSerializable]
	public class TestClass
	{
		[IgnoreJSONSerialize]
		public int Version { get; set;}
		public int Build { get; set; }
		public int Taxes { get; private set; }

		/// <summary>
		/// Round-trips this object through Serializable and MiniJSON and logs the results via
		/// Serialize. Version is written to the JSON but skipped on read, so the fresh instance
		/// keeps Version 0, which Copy then carries over, while Build comes back as 5.
		/// </summary>
		public void TestCase()
		{
			Version = 1;
			Build = 5;
			Taxes = 30000;
			
			var originalDict	= Serializable.Serialize(this);
			var jsonStr	= MiniJSON.Json.Serialize(originalDict);
			
			Version = 2;
			Build = 18;
			Taxes = 1000;
			Serialize();
			
			var customDict	= MiniJSON.Json.Deserialize(jsonStr) as Dictionary<string, object>;
			var testClass	= new TestClass();
			Serializable.Deserialize(customDict, ref testClass);

			Copy(testClass);
			Serialize();
		}

		public void Copy(TestClass src) {
			Version	= src.Version;
			Build	= src.Build;
			Taxes	= src.Taxes;
		}
		
		private void TestFunction()
		{
			var properties = this.GetType().GetProperties();
			foreach (var propertyInfo in properties) 
			{
				Debug.Log("TestProperty: " + propertyInfo.Name);
				Debug.Log("TestPropertyType: " + propertyInfo.GetType().ToString());
				var attribs	= propertyInfo.GetCustomAttributes(true);
				Debug.Log("Attrib count: " + attribs.Length);
				foreach(Attribute attrib in attribs)
				{
					Debug.Log("TestAttribute: " + attrib.GetType().Name);
					if(attrib is IgnoreJSONSerialize)
					{
						Debug.Log("IGNORE ME");
					}
				}
				
			}
		}
		
		/// <summary>
		/// Unlike Serializable.Serialize, this logs every property and leaves arrays out.
		/// </summary>
		public Dictionary<string, object> Serialize() {
			var retVal	= new Dictionary<string, object>();
			var properties = this.GetType().GetProperties();
			foreach (var propertyInfo in properties)
			{
				var val	= propertyInfo.GetValue(this, null);
				Debug.Log("Property: " + propertyInfo.Name + ", Value: " + val.ToString() + ", Type: " + propertyInfo.PropertyType.ToString());
				if(val.GetType().IsValueType || val.GetType() == typeof(string))
				{
					retVal.Add(propertyInfo.Name, val);
				}
			}
			return retVal;
		}

		/// <summary>
		/// A simpler variant of Serializable.Deserialize with no attribute checks and no
		/// list-to-array conversion.
		/// </summary>
		public bool Deserialize(Dictionary<string, object> data) {
			var properties = this.GetType().GetProperties();
			foreach (var propertyInfo in properties) {
				if(data.ContainsKey(propertyInfo.Name)){
					if(propertyInfo.PropertyType != data[propertyInfo.Name].GetType()){
						var val = Convert.ChangeType(data[propertyInfo.Name], propertyInfo.PropertyType);
						propertyInfo.SetValue(this, val, null);
					}else if(propertyInfo.PropertyType.IsValueType || propertyInfo.PropertyType == typeof(string)){
						propertyInfo.SetValue(this, data[propertyInfo.Name], null);
					}else{
						Debug.LogError("Failed to deserialize value for key: " + propertyInfo.Name);
						return false;
					}
				}else{
					Debug.LogWarning("Failed to find value: " + propertyInfo.Name + ".  Is this a new property?");
				}
			}
			return true;
		}
        }
}
