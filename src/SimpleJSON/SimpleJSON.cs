/*
 * Defines the boolean and null node kinds of the JSON tree and a static entry point that hands
 * text to JSONNode.Parse. Each node reports its kind through Tag and writes JSON text through
 * WriteToStringBuilder. Each also writes a binary form that starts with its kind as one byte.
 */
using System.Text;
using System.IO;
using System;
namespace SimpleJSON
{
	public class JSONBool : JSONNode
	{
		private bool m_Data;
		public JSONBool(bool aData)
		{
			m_Data = aData;
		}
		/// <summary>
		/// Parses the text through the Value setter, so text that bool.TryParse rejects leaves the
		/// value false.
		/// </summary>
		public JSONBool(string aData)
		{
			Value = aData;
		}
		public override JSONNodeType Tag { get { return JSONNodeType.Boolean; } }
		public override bool IsBoolean { get { return true; } }
		public override string Value
		{
			// Gives "True" or "False" in .NET casing, unlike the lowercase JSON text; TryParse
			// ignores case, so either form reads back.
			get { return m_Data.ToString(); }
			set
			{
				bool v;
				if (bool.TryParse(value, out v))
					m_Data = v;
			}
		}
		public override bool AsBool
		{
			get { return m_Data; }
			set { m_Data = value; }
		}

		public override void Serialize(System.IO.BinaryWriter aWriter)
		{
			aWriter.Write((byte)JSONNodeType.Boolean);
            aWriter.Write(m_Data);
		}

	    internal override void WriteToStringBuilder(StringBuilder aSB, int aIndent, int aIndentInc, JSONTextMode aMode)
	    {
	        aSB.Append((m_Data) ? "true" : "false");
	    }
		/// <summary>
		/// Matches only a boxed bool with the same value, not another JSONBool.
		/// </summary>
		public override bool Equals(object obj)
		{
			if (obj == null) return false;
			if (obj is bool)
				return m_Data == (bool)obj;
			return false;
		}
		public override int GetHashCode()
		{
			return m_Data.GetHashCode();
		}
	}
	// End of JSONBool


	public class JSONNull : JSONNode
	{
	    public JSONNull()
	    {
	    }

		public override JSONNodeType Tag { get { return JSONNodeType.NullValue; } }
		public override bool IsNull { get { return true; } }
		public override string Value { get { return "null"; } set { } }
		public override bool AsBool { get { return false; } set { } }
		/// <summary>
		/// Every JSONNull equals every other, which is why the hash is the constant 0.
		/// </summary>
		public override bool Equals(object obj)
		{
			if (object.ReferenceEquals(this, obj))
				return true;
			return (obj is JSONNull);
		}
		public override int GetHashCode()
		{
			return 0;
		}
	    public override void Serialize(System.IO.BinaryWriter aWriter)
	    {
	        aWriter.Write((byte) JSONNodeType.NullValue);
	    }

	    internal override void WriteToStringBuilder(StringBuilder aSB, int aIndent, int aIndentInc, JSONTextMode aMode)
	    {
	        aSB.Append("null");
	    }
	}
	// End of JSONNull
	
	
	public static class JSON
	{
		public static JSONNode Parse(string aJSON)
		{
			return JSONNode.Parse(aJSON);
		}
	}
}
