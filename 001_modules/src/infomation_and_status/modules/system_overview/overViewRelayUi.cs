/*
 * Shows one header-and-value card per relay enabled in the BCU profile and reports whether each
 * relay is actuated. setup reads the available relays, creates the cards in profile order, and
 * hooks the parent's SizeChanged so the panel height tracks the cards. update maps the relay
 * status list onto the cards by position and fills any card without a status with the N/A text.
 * setup must run before update, because update reads the card list that setup creates.
 */
namespace infomation_and_status.modules.system_overview
{
    using System;
    using System.Windows.Forms;
    using models.bcu_model;
    using System.Collections.Generic;
    using ControlLibs;
    using System.Drawing;
    using System.Linq;
    using infomation_and_status.modules.bms_diagsis.uiprocess;

    public class overViewRelayUi
    {
        /// <summary>
        /// Relays enabled in the profile; the card at each index belongs to the relay at the same
        /// index.
        /// </summary>
        private List<relayFunctionConfig> _relay_list ; 
        FlowLayoutPanel                   _parent     ;

        private List<SingleInfoWithHead> _si_list;

        public overViewRelayUi() { }

        public void setup(FlowLayoutPanel parent)
        {
            _parent = parent;

            /* 获取可用的继电器列表 */
            var profile = models.bcu_model.bcuProfileManager.getInstance().getProfile();
            _relay_list = (profile == null) ? null : profile.getAvailRelay();
            
            setup_si_list(parent, _relay_list);
            parent.SizeChanged += parent_SizeChanged;
        }

        void parent_SizeChanged(object sender, EventArgs e)
        {
            // The height is the first card's fitted table height plus a 20-pixel top gap. With no
            // relays, the panel collapses to zero height.
            if (_si_list.Count > 0)
            {
                var height = _si_list[0].getFittedTableHeight();
                int marginTop = 20;
                _parent.Height = height + marginTop;
                calc_layout(_parent, marginTop);
            }
            else
            {
                _parent.Height = 0;
            }
        }
        List<Rectangle> calc_layout(FlowLayoutPanel parent, int posy)
        {
            int width = 0;
            var rectlist = new List<Rectangle>();

            if(_si_list == null || _si_list.Count <= 0){
                return rectlist;
            }

            // Every card is sized to the widest fitted table among them.
            foreach(var item in _si_list)
            {   
                int tmp = item.getFittedTableWidth();
                if (tmp > width)
                {
                    width = tmp;
                }
            }
            if (_si_list.Count == 1)
            {
                // A lone card is centered. With a 600-pixel parent and a 200-pixel card, the
                // rectangle starts at x = 200 and runs from posy to the panel bottom.
                var rect = new Rectangle((parent.Width - width) / 2, posy, width , parent.Height - posy);
                rectlist.Add(rect);
                _si_list[0].Location = rect.Location;
                _si_list[0].Size = rect.Size;
            }
            else
            {
                var x = 0;
                var dw = (parent.Width - width * _si_list.Count) / (_si_list.Count - 1);
                for (int i = 0; i < _si_list.Count; i++)
                {
                    _si_list[i].Location = new Point(x, posy);
                    _si_list[i].Size = new Size(width, _parent.Height - posy);
                    x += width + dw;
                }
            }
            return rectlist;
        }
        private void setup_si_list(FlowLayoutPanel parent, List<relayFunctionConfig> relayList)
        {
            /* 创建继电器节点列表 */
            _si_list = new List<SingleInfoWithHead>();

            // A null relay list leaves the card list empty rather than null, so the size handler
            // and update still run and simply show nothing.
            if (relayList == null)
            {
                return;
            }

            /* 创建继电器节点表并添加至控件 */
            foreach (var item in relayList)
            {
                var si = new SingleInfoWithHead();
                si.Text = item.currentFuncString;
                // Placeholder text until the first update supplies a state.
                si.InfoText = "  ";
                si.HeadAlignH = StringAlignment.Center;
                si.HeaderBackGroundEnable = si.HeaderFrameEnable = true;

                _si_list.Add(si);
                parent.Controls.Add(si);
            }
        }

        public void update(systemOverViewDataManager dataMgr)
        {
            /* 处理总体状况中的继电器记录内容
             * 获得配置文件中开启了的继电器列表
             * 通知udp通讯处理器获取指定的继电器动作结果有无
             * :若存在则取出后转换为“有/无”并在继电器列表上显示
             * :否则显示“N/A”
             */
            relayStatusData udata = dataMgr.getRelayStatusData();

            // A null status object counts as zero entries, so every card falls through to the N/A
            // loop below.
            var rlst = (udata == null) ? 0 : udata._relay_status_list.Count;
            var j = 0;
            // The loop goes only as far as both lists reach. With 3 cards and 2 statuses, cards 0
            // and 1 get states and card 2 is left for the next loop.
            for (; j < rlst && j < _si_list.Count; j++)
            {
                if (!udata._relay_status_list[j].isDataNa)
                {
                    // A value that is not N/A is cast to bool: true shows ACTUATION and false
                    // shows BREAK_OFF.
                    var tmp = (bool)udata._relay_status_list[j].value;
                    _si_list[j].InfoText = (tmp ? Common.ResourceCulture.GetString("ACTUATION") : Common.ResourceCulture.GetString("BREAK_OFF"));
                }
                else
                {
                    _si_list[j].InfoText = relayStatusData._na_string_value;
                }
            }
            // Cards past the end of the status list are reset to N/A, so a shorter status list
            // never leaves stale states on screen.
            for (; j < _si_list.Count; j++)
            {
                _si_list[j].InfoText = relayStatusData._na_string_value;
            }


        }
    }
}
