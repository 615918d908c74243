/*
 * Runs the server side of one flashing session on four BackgroundWorkers: login with project
 * lookup, firmware download with burn ID injection, burn result posting, and logout. Calls must
 * follow that order. Login caches the token, user ID and login reply that every later request
 * reads, and the download step caches the burn ID that the result post sends. Each start method
 * ignores calls while its worker is busy, and each worker clears its own field when DoWork ends.
 * Results reach the caller's completion handler through e.Result.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using DORVORIA;
using DORVORIA.Common;
using firmware_upgrade.ui_process;
using modules.firmware_upgrade.http_utils;
using modules.firmware_upgrade.utils;
using modules.http_data_def;
using Newtonsoft.Json;
using s19_process.burn_state_pattern;
using s19_process.s19_reader;

namespace modules.http_business
{
  public class firmwareUpgradeHttpBusiness
  {
    /// <summary>
    /// Full endpoint URLs, built once in the constructor from the server domain.
    /// </summary>
    protected readonly string _login_url;
    protected readonly string _logout_url;
    protected readonly string _query_project_info_url;
    protected readonly string _query_burn_id_url;
    protected readonly string _query_firmware_url;
    protected readonly string _post_burn_result_url;

    /// <summary>
    /// Session state shared by all workers: set by a successful login, cleared by a failed login or
    /// by logout.
    /// </summary>
    private Http_Login_Positive_Response_Data _login_response;
    private Http_Response_Project _project_http_response;
    /// <summary>
    /// Starts empty so getFwidList never returns null before a lookup; it is replaced, not merged,
    /// on each successful lookup.
    /// </summary>
    private List<Http_Response_FwInfo> _fwid_list_http_response = new List<Http_Response_FwInfo>();
    private string _token_id;
    private string _burn_id;
    private Int32 _user_id;

    private BackgroundWorker _http_login_worker;
    private BackgroundWorker _post_burn_id_worker;
    private BackgroundWorker _logout_worker;
    private BackgroundWorker _download_firmware_worker;

    public firmwareUpgradeHttpBusiness(string domainUrl)
    {
      // Adding a missing trailing slash lets a domain given with or without one yield the same
      // endpoint paths; a null domainUrl throws here.
      if (!domainUrl.EndsWith("/"))
      {
        domainUrl += "/";
      }

      _login_url = string.Format("{0}quanelin-web-admin/client/login", domainUrl);
      _logout_url = string.Format("{0}quanelin-web-admin/client/logout", domainUrl);
      _query_project_info_url = string.Format("{0}quanelin-web-admin/client/findProjectInfo", domainUrl);
      _query_burn_id_url = string.Format("{0}quanelin-web-admin/client/askForBurnId", domainUrl);
      _query_firmware_url = string.Format("{0}quanelin-web-admin/client/downloadByFwId", domainUrl);
      _post_burn_result_url = string.Format("{0}quanelin-web-admin/client/saveBurnInfo", domainUrl);
    }

    /// <summary>
    /// Each stop call blocks, pumping UI messages, until its worker has finished, so this returns
    /// only when no request is running.
    /// </summary>
    public void stopAllTasks()
    {
      stopDownloadFirmware();
      stopHttpLogin();
      stopPostBurnId();
      stopLogout();
    }

    /// <summary>
    /// Null until a login followed by a successful project lookup.
    /// </summary>
    public Http_Response_Project getProjectInfomation()
    {
      return _project_http_response;
    }

    public List<Http_Response_FwInfo> getFwidList()
    {
      return _fwid_list_http_response;
    }

    /// <summary>
    /// On success, deserializes rsmsg into the login data and caches tokenId and id. On any
    /// failure, clears them so later steps cannot reuse an old session's token.
    /// </summary>
    private baseResponseType _login(string userName, string userPwd)
    {
      Http_Login_Request_Data send_data = new Http_Login_Request_Data
      {
        loginName = userName,
        loginPwd = userPwd,
        loginType = "s3",
        macAddress = upgradeUtils.get_mac_string()
      };
      baseResponseType response = s3HttpQuery.query(_login_url, send_data);
      if (response.code >= 0)
      {
        _login_response = JsonConvert.DeserializeObject<Http_Login_Positive_Response_Data>(response.response);
        _token_id = _login_response.tokenId;
        _user_id = _login_response.id;
        return response;
      }
      //init
      _token_id = string.Empty;
      _login_response = null;
      _user_id = 0;
      return response;
    }

    /// <summary>
    /// Credentials are cleared whatever the server answers, so a failed logout still ends the local
    /// session.
    /// </summary>
    private baseResponseType _logout(Int32 userId, string tokenId)
    {
      Http_Logout_Request_Data send_data = new Http_Logout_Request_Data
      {
        deviceId = upgradeUtils.get_mac_string(),
        tokenId = tokenId,
        userId = userId
      };

      baseResponseType response = s3HttpQuery.query(_logout_url, send_data);
      _token_id = string.Empty;
      _login_response = null;
      _user_id = 0;
      return response;
    }

    private baseResponseType post_burn_id(string burnIdP, int burnResult, Int32 userId, string tokenId)
    {
      var post_data = new Http_Post_BurnID_Data
      {
        burnId = burnIdP,
        result = burnResult,
        userId = userId,
        deviceId = upgradeUtils.get_mac_string(),
        tokenId = tokenId
      };

      return s3HttpQuery.query(_post_burn_result_url, post_data);
    }

    /// <summary>
    /// The null check matters because the worker nulls its own field at the end of DoWork; any
    /// exception counts as not running.
    /// </summary>
    private bool is_http_login_bw_running()
    {
      try
      {
        return _http_login_worker != null && _http_login_worker.IsBusy;
      }
      catch (System.Exception)
      {
      }
      return false;
    }

    /// <summary>
    /// A new worker is built for each call. The callback is raised through the synchronization
    /// context captured when RunWorkerAsync is called, so starting from the UI thread lets it touch
    /// controls.
    /// </summary>
    public void startHttpLogin(RunWorkerCompletedEventHandler workerCallback, string userName, string userPwd,
      firmwareUpgradeUi.devInfoData devInfo)
    {
      if (is_http_login_bw_running())
      {
        return;
      }

      _http_login_worker = new BackgroundWorker();
      _http_login_worker.WorkerSupportsCancellation = true;
      _http_login_worker.DoWork +=
        new DoWorkEventHandler(bgworker_data_download);
      _http_login_worker.RunWorkerCompleted +=
        new RunWorkerCompletedEventHandler(workerCallback);

      object[] args = {userName, userPwd, devInfo};
      _http_login_worker.RunWorkerAsync(args);
    }

    /// <summary>
    /// CancelAsync only sets CancellationPending, and DoWork checks it only after its requests
    /// finish, so this waits out any HTTP call in progress. Application.DoEvents keeps the UI
    /// responsive while waiting.
    /// </summary>
    public void stopHttpLogin()
    {
      if (!is_http_login_bw_running())
      {
        return;
      }

      var worker = _http_login_worker;
      if (worker != null)
      {
        worker.CancelAsync();
      }
      while (is_http_login_bw_running())
      {
        Application.DoEvents();
      }

      _http_login_worker = null;
    }

    /// <summary>
    /// Runs the project lookup only if login succeeded, and copies its project and firmware list
    /// only if that lookup also succeeded; e.Result is the reply of whichever step ran last.
    /// </summary>
    private void bgworker_data_download(object sender, DoWorkEventArgs e)
    {
      BackgroundWorker worker = sender as BackgroundWorker;

      var args = e.Argument as object[];
      var userName = (string)args[0];
      var userPwd = (string)args[1];
      var devInfo = args[2] as firmwareUpgradeUi.devInfoData;
      //login
      baseResponseType err = _login(userName, userPwd);
      if (err.code >= 0)
      {
        //query project info
        var query = new projectInfoFromHwid(_query_project_info_url);
        err = query.requestProjectInfo(_login_response.id, devInfo._hwid, upgradeUtils.get_mac_string(),
          _login_response.tokenId);
        if (err.code >= 0)
        {
          _project_http_response = query.projectInfo;
          _fwid_list_http_response = query.fwidList;
        }
      }

      e.Result = err;

      // When e.Cancel is set, reading Result in the completion handler throws
      // InvalidOperationException, so the handler must check Cancelled first.
      if (worker.CancellationPending)
      {
        e.Cancel = true;
      }

      _http_login_worker = null;
    }

    private bool is_post_burn_id_bw_running()
    {
      try
      {
        return _post_burn_id_worker != null && _post_burn_id_worker.IsBusy;
      }
      catch (System.Exception)
      {
      }
      return false;
    }

    /// <summary>
    /// burnArgs is handed back unchanged inside e.Result so the callback knows which burn was
    /// reported.
    /// </summary>
    public void startPostBurnId(RunWorkerCompletedEventHandler workerCallback,
                                s19BurnStatePattern.burnS19EventArgs burnArgs, int burnResult)
    {
      if (is_post_burn_id_bw_running())
      {
        return;
      }

      _post_burn_id_worker = new BackgroundWorker();
      _post_burn_id_worker.WorkerSupportsCancellation = true;
      _post_burn_id_worker.DoWork +=
        new DoWorkEventHandler(bgworker_post_burn_id);
      _post_burn_id_worker.RunWorkerCompleted +=
        new RunWorkerCompletedEventHandler(workerCallback);

      object[] args = {burnArgs, burnResult};
      _post_burn_id_worker.RunWorkerAsync(args);
    }

    public void stopPostBurnId()
    {
      if (!is_post_burn_id_bw_running())
      {
        return;
      }

      var worker = _post_burn_id_worker;
      if (worker != null)
      {
        worker.CancelAsync();
      }
      while (is_post_burn_id_bw_running())
      {
        Application.DoEvents();
      }

      _post_burn_id_worker = null;
    }

    /// <summary>
    /// Makes up to three attempts, retrying only while the reply is null or flagged isNetLinkFail;
    /// a server rejection stops at once. e.Result is overwritten each time, so two network failures
    /// and then a success give three posts and the third result.
    /// </summary>
    private void bgworker_post_burn_id(object sender, DoWorkEventArgs e)
    {
      var worker = sender as BackgroundWorker;

      var args = e.Argument as object[];
      var burn_args = args[0] as s19BurnStatePattern.burnS19EventArgs;
      var burn_result = (int)args[1];
      //重试3次
      for (int i = 0; i < 3; i++)
      {
        // Sends the burn ID cached by the last download and the logged-in credentials; after
        // logout these are 0 and empty.
        baseResponseType err = post_burn_id(_burn_id, burn_result, _user_id, _token_id);
        e.Result = new object[]{burn_args, err};

        if (worker.CancellationPending)
        {
          e.Cancel = true;
          break;
        }

        if (err != null && false == err.isNetLinkFail)
        {
          break;
        }
      }

      _post_burn_id_worker = null;
    }

    private bool is_logout_bw_running()
    {
      try
      {
        return _logout_worker != null && _logout_worker.IsBusy;
      }
      catch (System.Exception)
      {
      }
      return false;
    }

    public void startLogout(RunWorkerCompletedEventHandler workerCallback)
    {
      if (is_logout_bw_running())
      {
        return;
      }

      _logout_worker = new BackgroundWorker();
      _logout_worker.WorkerSupportsCancellation = true;
      _logout_worker.DoWork +=
        new DoWorkEventHandler(bgworker_logout);
      _logout_worker.RunWorkerCompleted +=
        new RunWorkerCompletedEventHandler(workerCallback);

      object[] args = {};
      _logout_worker.RunWorkerAsync(args);
    }

    public void stopLogout()
    {
      if (!is_logout_bw_running())
      {
        return;
      }

      var worker = _logout_worker;
      if (worker != null)
      {
        worker.CancelAsync();
      }
      while (is_logout_bw_running())
      {
        Application.DoEvents();
      }

      _logout_worker = null;
    }

    private void bgworker_logout(object sender, DoWorkEventArgs e)
    {
      var worker = sender as BackgroundWorker;
      var args = e.Argument as object[];
      // Uses the cached credentials; if no login succeeded, it sends user 0 and an empty token.
      baseResponseType err = _logout(_user_id, _token_id);
      e.Result = err;

      if (worker.CancellationPending)
      {
        e.Cancel = true;
      }

      _logout_worker = null;
    }

    private bool is_download_firmware_bw_running()
    {
      try
      {
        return _download_firmware_worker != null && _download_firmware_worker.IsBusy;
      }
      catch (System.Exception)
      {
      }
      return false;
    }

    /// <summary>
    /// strFwid selects the firmware to download and strHwid identifies the device the burn ID is
    /// requested for.
    /// </summary>
    public void startDownloadFirmware(RunWorkerCompletedEventHandler workerCallback, string strFwid, string strHwid)
    {
      if (is_download_firmware_bw_running())
      {
        return;
      }

      _download_firmware_worker = new BackgroundWorker();
      _download_firmware_worker.WorkerSupportsCancellation = true;
      _download_firmware_worker.DoWork +=
        new DoWorkEventHandler(bgworker_firmware_download);
      _download_firmware_worker.RunWorkerCompleted +=
        new RunWorkerCompletedEventHandler(workerCallback);

      object[] args = {strFwid, strHwid};
      _download_firmware_worker.RunWorkerAsync(args);
    }

    public void stopDownloadFirmware()
    {
      if (!is_download_firmware_bw_running())
      {
        return;
      }

      var worker = _download_firmware_worker;
      if (worker != null)
      {
        worker.CancelAsync();
      }
      while (is_download_firmware_bw_running())
      {
        Application.DoEvents();
      }

      _download_firmware_worker = null;
    }

    /// <summary>
    /// Asks the server for a burn ID, downloads the firmware as a JSON segment file, writes the
    /// burn ID into the last segment and saves a copy. e.Result then carries code 0 and the new
    /// file path, or the first failing step's error.
    /// </summary>
    private void bgworker_firmware_download(object sender, DoWorkEventArgs e)
    {
      BackgroundWorker worker = sender as BackgroundWorker;
      var args = e.Argument as object[];
      var strFwid = (string)args[0];
      var strHwid = (string)args[1];

      //burnId 预置
      _burn_id = string.Empty;
      var queryBurnId = new queryBurnId(_query_burn_id_url);
      // Reads _login_response.id, so a successful login must come first; otherwise this throws
      // inside DoWork and surfaces as e.Error.
      baseResponseType err = queryBurnId.queryBurnIdData(strHwid, strFwid, _login_response.id, _token_id);
      _burn_id = err.response;
      if (err.code >= 0)
      {
        // A burn ID of more than 32 characters is rejected. A 32-character ASCII ID becomes 64 hex
        // characters, replacing characters 56 to 119 of the segment text.
        if (err.response.Length > 32)
        {
          err = new baseResponseType(-1, ResourceCulture.GetString("GET_BURNID_ERROR"), false);
        }
        else
        {
          var queryFw = new queryFirewareByFwid(_query_firmware_url);
          err = queryFw.queryFirmware(strFwid, _token_id);
          if (err.code >= 0)
          {
            string json_file_path = err.response; //download file
            List<S19Reader.S19StringSegmentData> s19JsonReader =
              S19Reader.read_string_data_list_from_json_file(json_file_path);
            if (s19JsonReader == null || s19JsonReader.Count < 1)
            {
              err = new baseResponseType(-1, ResourceCulture.GetString("READ_JSON_FILE_ERROR"), false);
            }
            else
            {
              // Converts the ID to its UTF-8 bytes as uppercase hex, e.g. "A1" becomes "4131".
              string burn_id_byte_string = queryBurnId.convert_to_byte_array_string(_burn_id);
              uint start_addr = s19JsonReader[s19JsonReader.Count - 1].start_addr;
              var sb = new System.Text.StringBuilder(s19JsonReader[s19JsonReader.Count - 1].data);
              // Removing exactly as many characters as are inserted keeps the segment text the
              // same length. The segment must hold at least 56 plus that many characters, or
              // Remove throws.
              sb.Remove(56, burn_id_byte_string.Length).Insert(56, burn_id_byte_string);
                //写入burn_id
              s19JsonReader.RemoveAt(s19JsonReader.Count - 1);
              //重新添加最后的字符串
              s19JsonReader.Add(new S19Reader.S19StringSegmentData {start_addr = start_addr, data = sb.ToString()});

              string dir_path = System.IO.Path.GetDirectoryName(json_file_path);
              string file_name = System.IO.Path.GetFileNameWithoutExtension(json_file_path);
              string file_extention = System.IO.Path.GetExtension(json_file_path);
              // For a download named fw.json, this writes fw_local_new.json next to it and leaves
              // the downloaded file unchanged.
              string new_file_path = dir_path + @"\" + file_name + "_local_new" + file_extention;
              S19Reader.write_string_data_list_to_json_file(s19JsonReader, new_file_path);
              err = new baseResponseType(0, new_file_path, false);
            }
          }
        }
      }

      e.Result = err;

      if (worker.CancellationPending)
      {
        e.Cancel = true;
      }

      _download_firmware_worker = null;
    }
  }

  /// <summary>
  /// Project lookup by hardware ID: posts the query, then parses fwlist and project out of the
  /// rsmsg text. A failure in either part returns a network-fault error.
  /// </summary>
  public class projectInfoFromHwid
  {
    private readonly string _url;

    public List<Http_Response_FwInfo> fwidList { get; private set; }
    public Http_Response_Project projectInfo { get; private set; }

    public projectInfoFromHwid(string url)
    {
      fwidList = new List<Http_Response_FwInfo>();
      _url = url;
    }

    public baseResponseType requestProjectInfo(Int32 userId, string hwid, string deviceId, string tokenId)
    {
      Http_Query_Project_Data post_data = new Http_Query_Project_Data
      {
        userId = userId,
        hwid = hwid,
        deviceId = deviceId,
        tokenId = tokenId
      };

      baseResponseType response = s3HttpQuery.query(_url, post_data);
      // On success response.response is the rsmsg JSON text, not the whole reply.
      if (response.code < 0) return response;

      Newtonsoft.Json.Linq.JObject jsonObject;
      try
      {
        jsonObject = Newtonsoft.Json.Linq.JObject.Parse(response.response);

        // A missing fwlist key makes this throw and is caught below. Entries added before a later
        // failure stay in fwidList, but the business class copies the list only on success.
        foreach (var fwidToken in jsonObject["fwlist"].Children().ToList())
        {
          var fwidInfo = JsonConvert
            .DeserializeObject<Http_Response_FwInfo>(((object)fwidToken).ToString());
          fwidList.Add(fwidInfo);
        }
      }
      catch (System.Exception)
      {
        return new baseResponseType(-1, ResourceCulture.GetString("NET_COMMUNICATION_ERROR"), true);
      }

      try
      {
        string project = ((object)jsonObject["project"]).ToString();
        projectInfo = JsonConvert
          .DeserializeObject<Http_Response_Project>(project);
      }
      catch (System.Exception)
      {
        return new baseResponseType(-1, ResourceCulture.GetString("NET_COMMUNICATION_ERROR"), true);
      }

      return new baseResponseType(0, ResourceCulture.GetString("SUCCESS"), false);
    }

    /// <summary>
    /// Maps each firmware entry to a list view row; the note column holds a fixed label while the
    /// real note goes into the tooltip.
    /// </summary>
    public IList<ControlLibs.lvFWIDItem> convertFwInfoToListViewItem()
    {
      return fwidList.Select(
        fwid =>
        {
          var lvItem = new ControlLibs.lvFWIDItem
          {
            item =
            {
              FWID = fwid.fwid,
              Model = fwid.deviceCode,
              SWVer = fwid.orderVersion,
              SCID = fwid.scid,
              Person = fwid.createUser,
              UploadDate = fwid.createTime,
              NoteKey = "查看备注",
            },
            tooltip = fwid.fwNote
          };
          return lvItem;
        }).ToList();
    }
  }

  public class queryBurnId
  {
    private readonly string _url;

    public queryBurnId(string url)
    {
      _url = url;
    }

    /// <summary>
    /// burnSys is always "S3", and both burnTool and deviceId carry the MAC string.
    /// </summary>
    public baseResponseType queryBurnIdData(string hwid, string fwid, Int32 id, string tokenId)
    {
      Http_Query_BurnID_Data post_data = new Http_Query_BurnID_Data
      {
        burnSys = "S3",
        burnTool = upgradeUtils.get_mac_string(),
        deviceId = upgradeUtils.get_mac_string(),
        tokenId = tokenId,

        fwid = fwid,
        hwid = hwid,
        userId = id
      };

      return s3HttpQuery.query(_url, post_data);
    }

    //转换为16进制字节数组字符串
    //burn_id：字符串
    public static string convert_to_byte_array_string(string burnId)
    {
      char[] bytes = burnId.ToCharArray();
      // BitConverter.ToString gives "41-31", and removing the dashes leaves "4131". A null burnId
      // throws.
      return BitConverter.ToString(System.Text.Encoding.GetEncoding("UTF-8").GetBytes(bytes)).Replace("-", "");
    }
  }

  public class queryFirewareByFwid
  {
    private readonly string _url;

    public queryFirewareByFwid(string url)
    {
      _url = url;
    }

    /// <summary>
    /// Downloads into the application data folder; the caller treats the response as the downloaded
    /// file's path.
    /// </summary>
    public baseResponseType queryFirmware(string Fwid, string tokenId)
    {
      Query_Firmware_By_Fwid_Data post_data = new Query_Firmware_By_Fwid_Data
      {
        fwid = Fwid,
        deviceId = upgradeUtils.get_mac_string(),
        tokenId = tokenId
      };

      return httpUtils.http_download_file_stream(_url, Program.systemApplicationDataPathAppSub, post_data);
    }
  }

  public class postBurnResult
  {
    private readonly string _url;

    public postBurnResult(string url)
    {
      _url = url;
    }

    /// <summary>
    /// Only burnId and result are set, so userId, deviceId and tokenId are sent as their defaults.
    /// </summary>
    public baseResponseType postBurnResultData(string BurnID, int Result)
    {
      Http_Post_BurnID_Data post_data = new Http_Post_BurnID_Data
      {
        burnId = BurnID,
        result = Result
      };

      return s3HttpQuery.query(_url, post_data);
    }
  }
}
