/*
 * Namespaces the data-upload files name only in using lines; nothing in them is used.
 */
namespace modules.data_upload.session_mode_state_pattern { }
namespace modules.data_upload.serial_port_data_receive { }
namespace modules.data_upload.history_host_store { }
namespace modules.data_upload.flash_data { }
namespace modules.data_upload.data_packet { }
namespace modules.data_upload.data_extrapolator { }
namespace modules.data_upload.data_parsing.extreme_data { }
namespace modules.history_host_store { }
namespace modules.flash_partition_model { }
namespace models.canid_model { }
