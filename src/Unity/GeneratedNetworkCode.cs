/*
 * Converts player input, player state, skill entries and synced skill lists to and from UNET
 * network streams. Each read method must take fields in exactly the order and encoding its write
 * counterpart uses, or every later field in the message is misread.
 */
using UnityEngine.Networking;
using mu;
using UnityEngine;

namespace Unity
{
	public class GeneratedNetworkCode
	{
		/// <summary>
		/// Reads a 16-bit count, clears the list, then appends that many items; a count of zero
		/// leaves it empty.
		/// </summary>
		public static void _ReadStructSkillContentSyncClass_NetPlayerSetup(NetworkReader reader, global::NetPlayerSetup.SkillContentSyncClass instance)
		{
			ushort count = reader.ReadUInt16();
			instance.Clear();
			for (ushort i = 0; i < count; i += 1)
			{
				instance.AddInternal(instance.DeserializeItem(reader));
			}
		}
		
		public static void _WriteStructSkillContentSyncClass_NetPlayerSetup(NetworkWriter writer, global::NetPlayerSetup.SkillContentSyncClass value)
		{
			// The count goes out as a 16-bit value, the width the read side expects.
			ushort count = value.Count;
			writer.Write(count);
			for (ushort i = 0; i < count; i += 1)
			{
				value.SerializeItem(writer, value.GetItem((int)i));
			}
		}
		
		public static global::mu.PlayerInput _ReadPlayerInput_None(NetworkReader reader)
		{
			return new global::mu.PlayerInput
			{
				forward = reader.ReadSingle(),
				right = reader.ReadSingle(),
				rotate = reader.ReadSingle(),
				movement = reader.ReadVector3()
			};
		}
		
		public static void _WritePlayerInput_None(NetworkWriter writer, global::mu.PlayerInput value)
		{
			writer.Write(value.forward);
			writer.Write(value.right);
			writer.Write(value.rotate);
			writer.Write(value.movement);
		}
		
		public static void _WritePlayerState_None(NetworkWriter writer, global::mu.PlayerState value)
		{
			// The timestamp is packed as a variable-length unsigned value; a negative int survives
			// because the read side casts it back to int.
			writer.WritePackedUInt32((uint)value.timestamp);
			writer.Write(value.position);
			writer.Write(value.rotation);
			writer.Write(value.movement);
			writer.Write(value.isSleep);
		}
		
		public static global::mu.PlayerState _ReadPlayerState_None(NetworkReader reader)
		{
			return new global::mu.PlayerState
			{
				timestamp = (int)reader.ReadPackedUInt32(),
				position = reader.ReadVector3(),
				rotation = reader.ReadQuaternion(),
				movement = reader.ReadVector3(),
				isSleep = reader.ReadBoolean()
			};
		}
		
		public static global::NetPlayerSetup.SkillContent _ReadSkillContent_NetPlayerSetup(NetworkReader reader)
		{
			return new global::NetPlayerSetup.SkillContent
			{
				id = reader.ReadString(),
				lv = (int)reader.ReadPackedUInt32()
			};
		}
		
		public static void _WriteSkillContent_NetPlayerSetup(NetworkWriter writer, global::NetPlayerSetup.SkillContent value)
		{
			// The skill id string precedes its packed level, the order the reader expects.
			writer.Write(value.id);
			writer.WritePackedUInt32((uint)value.lv);
		}
	}
}
