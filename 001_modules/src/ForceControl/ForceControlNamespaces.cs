/*
 * ForceControlUI names these namespaces in using lines; nothing from them is used.
 */
namespace models.signal_manager
{
}

namespace models.master_model
{
}
