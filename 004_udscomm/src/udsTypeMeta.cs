/*
 * Declares static type and invalid-value fields, a separate pair for each T.
 */
using System;

using support.enumextension;
using endian_conversion;


namespace uds_comm
{
	public class udsTypeMeta<T>
	{
		protected static Type _s_type;
		protected static object _s_inv_value;
	}
}
