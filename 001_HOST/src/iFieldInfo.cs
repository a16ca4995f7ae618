using System;

namespace com.bratanix
{
	// A field of a server answer, as ServerQueryClient.parse_answer fills it.
	public class iFieldInfo
	{
		public string name;
		public string type;
		public int max_length;
		public string meta;

		public string Name { get { return name == null ? null : name.ToUpper(); } }
		public string MetaType { get { return meta; } }
	}
}
