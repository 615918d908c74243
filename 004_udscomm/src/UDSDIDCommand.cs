using Newtonsoft.Json;

namespace uds_comm
{
}
