/*
 * Namespaces that files of the program name only in using directives; nothing is taken from them.
 */
namespace DORVORIA.ext_tools { }
namespace DORVORIA.Forms { }
namespace DORVORIA.Forms.form_main { }
namespace EmbedForm { }
namespace supportLibsNet.json.appJson { }
namespace JsonExtSerialization { }
namespace stringSupport { }
namespace utility { }
namespace coreProcess { }
namespace common { }
namespace appframe { }
namespace support.log { }
namespace helpers { }
