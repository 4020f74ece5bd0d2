/*
 * Serialises an int followed by a nested object's string and double, and reads them back in the
 * same order. The nested part is written and read by NestedClass's own helpers.
 */
using UnityEngine;
using UnityEngine.Networking;

class TestMessageBase : MessageBase
{
    public int randomVariable;
	public NestedClass complicatedVariable;


    public override void Serialize(NetworkWriter writer)
    {
        writer.Write(randomVariable);
        // complicatedVariable must be set before sending, since a null reference here throws.
        complicatedVariable.Serialize(writer);
    }


    public override void Deserialize(NetworkReader reader)
    {
        randomVariable = reader.ReadInt32();
        complicatedVariable = NestedClass.Deserialize(reader);
    }
}

class NestedClass
{
    string str;
    double dob;


    public void Serialize(NetworkWriter writer)
    {
        writer.Write(str);
        writer.Write(dob);
    }
    /// <summary>
    /// Builds a fresh instance and fills str and then dob, matching the order Serialize writes
    /// them.
    /// </summary>
    public static NestedClass Deserialize(NetworkReader reader)
    {
        NestedClass instance = new NestedClass();
        instance.str = reader.ReadString();
        instance.dob = reader.ReadDouble();
        return instance;
    }
}
