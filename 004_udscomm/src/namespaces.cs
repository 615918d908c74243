// Namespaces that the files of this part name only in using lines.
namespace sky.csharp { }
namespace libdebug.logging.log { }
namespace uds { }
namespace System.Ex.Utils { }
