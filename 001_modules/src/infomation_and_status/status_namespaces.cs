/*
 * Names the status pages use outside their own namespaces. Common.ResourceCulture forwards to
 * DORVORIA.Common.ResourceCulture for the overview blocks, which write Common.ResourceCulture from
 * a namespace outside DORVORIA. The empty namespaces are the ones the status files name only in a
 * using line.
 */
namespace Common
{
    static class ResourceCulture
    {
        public static string GetString(string id)
        {
            return DORVORIA.Common.ResourceCulture.GetString(id);
        }
    }
}

namespace models.can_monitor { }
namespace models.individual_model { }
namespace uds_comm.cmd { }
