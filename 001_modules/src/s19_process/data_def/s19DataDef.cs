/*
 * The firmware page names this namespace in a using line; nothing from it is used.
 */
namespace s19_process.data_def
{
}
