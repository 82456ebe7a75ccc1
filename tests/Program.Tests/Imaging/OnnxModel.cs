/*
 * Builds a small ONNX model file byte by byte with hand-written protobuf encoding. Write wraps the
 * caller's graph parts from Node, Input and Output with ir_version 8, an opset import of version
 * 13 and the graph name "g". Each helper returns one complete encoded field, so fields nest by
 * concatenation: Msg length-prefixes its joined children, Int writes a varint field and Str writes
 * UTF-8 text.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace Program.Tests.Imaging
{
    // Writes tiny ONNX graphs (float tensors of fixed shape, one node each) in the protobuf layout
    // of onnx.proto, so the AI classes run their real pre- and post-processing through ONNX Runtime.
    internal static class OnnxModel
    {
        public static void Write(string path, params byte[][] graphParts)
        {
            File.WriteAllBytes(path, Concat(Int(1, 8), Msg(8, Int(2, 13)), Msg(7, graphParts.Append(Str(2, "g")).ToArray())));
        }

        public static byte[] Node(string op, string[] inputs, params string[] outputs)
        {
            var parts = inputs.Select(i => Str(1, i)).Concat(outputs.Select(o => Str(2, o))).Append(Str(4, op));
            return Msg(1, parts.ToArray());
        }

        public static byte[] Input(string name, params int[] dims) => Value(11, name, dims);

        public static byte[] Output(string name, params int[] dims) => Value(12, name, dims);

        private static byte[] Value(int field, string name, int[] dims)
        {
            byte[] shape = Msg(2, dims.Select(d => Msg(1, Int(1, d))).ToArray());
            // This is a ValueInfoProto: name (1) and a TypeProto (2) whose tensor_type (1) holds
            // elem_type 1 (FLOAT) and the shape, with one dim_value per dimension.
            return Msg(field, Str(1, name), Msg(2, Msg(1, Int(1, 1), shape)));
        }

        private static byte[] Int(int field, long value)
        {
            var bytes = new List<byte>(Varint((ulong)(field << 3)));
            bytes.AddRange(Varint((ulong)value));
            return bytes.ToArray();
        }

        private static byte[] Str(int field, string value) => Msg(field, Encoding.UTF8.GetBytes(value));

        private static byte[] Msg(int field, params byte[][] parts)
        {
            byte[] body = Concat(parts);
            // Wire type 2 marks a length-delimited field, and the byte count comes before the body
            // so a reader can skip it or parse it as a nested message.
            return Concat(Varint((ulong)(field << 3 | 2)), Varint((ulong)body.Length), body);
        }

        private static byte[] Concat(params byte[][] parts) => parts.SelectMany(p => p).ToArray();

        private static byte[] Varint(ulong value)
        {
            var bytes = new List<byte>();
            do
            {
                // Seven bits go into each byte, lowest first, with the high bit set while more
                // bytes follow, so 300 gives 0xAC 0x02.
                byte b = (byte)(value & 0x7F);
                value >>= 7;
                bytes.Add(value != 0 ? (byte)(b | 0x80) : b);
            }
            while (value != 0);
            return bytes.ToArray();
        }
    }
}
