/*
 * Serializable structs hold the components of a Vector3 or Quaternion as plain float fields, with
 * a conversion each way and list helpers that map whole lists in order. The binder resolves each
 * serialized type name against the executing assembly, whatever assembly name the stream records.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using UnityEngine;

namespace MelbeLix
{
    [System.Serializable]
    public struct Vector3Serial
    {
        public float x;
        public float y;
        public float z;

        /// <summary>
        /// Because this is a struct, Fill writes into the value it is called on and returns a copy,
        /// so new Vector3Serial().Fill(v) yields a filled value; (1, 2, 3) gives x=1, y=2, z=3.
        /// </summary>
        public Vector3Serial Fill(Vector3 v3)
        {
            this.x = v3.x;
            this.y = v3.y;
            this.z = v3.z;
            return this;
        }

        public Vector3 Vector3 { get { return new Vector3(x, y, z); } }

        public static List<Vector3Serial> SerializeList(List<Vector3> v3list)
        {
            // The output keeps the input's count and order; an empty list gives an empty list, and
            // a null list throws in the foreach.
            List<Vector3Serial> rt = new List<Vector3Serial>();
            foreach(Vector3 v3 in v3list)
                rt.Add(new Vector3Serial().Fill(v3));
            return rt;
        }
        public static List<Vector3> DeserializeList(List<Vector3Serial> vlist)
        {
            List<Vector3> v3list = new List<Vector3>();
            foreach (Vector3Serial v in vlist) v3list.Add(new Vector3(v.x, v.y, v.z));
            return v3list;
        }
    }

    [System.Serializable]
    public struct QuaternionSerial
    {
        public float x;
        public float y;
        public float z;
        public float w;

        public QuaternionSerial Fill(Quaternion q)
        {
            // Components are copied as they are, with no normalization, so a non-unit quaternion
            // round-trips unchanged.
            this.x = q.x;
            this.y = q.y;
            this.z = q.z;
            this.w = q.w;
            return this;
        }

        public Quaternion Quaternion { get { return new Quaternion(x, y, z, w); } }

        public static List<QuaternionSerial> SerializeList(List<Quaternion> qlist)
        {
            List<QuaternionSerial> rt = new List<QuaternionSerial>();
            foreach (Quaternion q in qlist)
                rt.Add(new QuaternionSerial().Fill(q));
            return rt;
        }
        public static List<Quaternion> DeserializeList(List<QuaternionSerial> qlist)
        {
            List<Quaternion> rt = new List<Quaternion>();
            foreach (QuaternionSerial q in qlist) rt.Add(new Quaternion(q.x, q.y, q.z, q.w));
            return rt;
        }
    }

    public sealed class VersionDeserializationBinder : SerializationBinder 
    { 
        public override Type BindToType( string assemblyName, string typeName )
	    { 
		    if ( !string.IsNullOrEmpty( assemblyName ) && !string.IsNullOrEmpty( typeName ) ) 
		    { 
			    Type typeToDeserialize = null; 
			        
			    // Replacing the recorded assembly name makes typeName "MelbeLix.Vector3Serial"
			    // resolve as "MelbeLix.Vector3Serial, <this assembly's full name>"; Type.GetType
			    // returns null if no such type exists here.
			    assemblyName = System.Reflection.Assembly.GetExecutingAssembly().FullName; 
			        
			    // The following line of code returns the type. 
			    typeToDeserialize = Type.GetType(String.Format("{0}, {1}", typeName, assemblyName)); 


			    return typeToDeserialize; 
            } 
     
            return null; 
        } 
    } 
}
