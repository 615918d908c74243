/*
 * Places a set of embedded forms into docking tab pages and then passes show, hide, close and
 * rebuild requests on to them. The constructor picks the layout. With two or more forms, each form
 * goes into its own page of a second tab control, and that control's selection events are wired to
 * the caller's handlers. With exactly one form, it fills the page of the first tab control chosen
 * by parentPageIdx. The later methods follow the same split, address forms by index and treat each
 * one as an EmbededForm.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using C1.Win.C1Command;
using embed_form;
using System.Windows.Forms;

namespace DORVORIA
{
    internal class SubFormsDataClass
    {
        /// <summary>
        /// Null or empty means there are no embedded forms, and the methods below then return early
        /// or do nothing.
        /// </summary>
        internal Form[] _sub_forms;
        internal String[] _sub_form_caps;
        /// <summary>
        /// Assigned only when there are two or more forms and stays null otherwise, so callers must
        /// check _sub_forms.Length &gt; 1 before using it.
        /// </summary>
        internal C1DockingTab _sub_tab_ctr;

        internal SubFormsDataClass(C1DockingTab[] tabCtrls, Int32 parentPageIdx, 
            EventHandler subTabCtrlSelChanged,
            SelectedIndexChangingEventHandler tabPageLeaved,
            Form[] subForms, String[] subFormCaps
            )
        {
            if (tabCtrls == null || tabCtrls.Length == 0)
            {
                throw new ArgumentException( "子窗体创建参数错误：Tab控件" );
            }

            //-----主页面tab控件---第一个控件
            //对tabCtrls[0].TabPages排序
            //获取tabCtrls[0]中的所有tabpage
            var firstTabPages = ((Control)tabCtrls[0]).Controls
                .ToList().Where( ctrl => ctrl.GetType() == typeof(C1.Win.C1Command.C1DockingTabPage) )
                .Select( ctrl => (ctrl as C1.Win.C1Command.C1DockingTabPage) ).ToList();
            //排序，让设计器在TabPage里添加的空间与im里相对应
            firstTabPages.Sort( (C1DockingTabPage x, C1DockingTabPage y) => x.TabIndex.CompareTo( y.TabIndex ) );

            //-----
            _sub_forms = subForms;
            _sub_form_caps = subFormCaps;
            // Two or more forms: the captions must match the forms one to one, and tabCtrls[1]
            // must exist to hold them.
            if (_sub_forms != null && _sub_forms.Length > 1)
            {
                if (_sub_form_caps == null || _sub_form_caps.Length != _sub_forms.Length)
                {
                    throw new ArgumentException( "子窗体创建参数错误：标题数组" );
                }

                if (tabCtrls.Length < 2)
                {
                    throw new ArgumentException( "子窗体创建参数错误：二级Tab控件" );
                }

                _sub_tab_ctr = tabCtrls[1];

                _sub_tab_ctr.SelectedIndexChanged += subTabCtrlSelChanged;
                _sub_tab_ctr.SelectedIndexChanging += tabPageLeaved;

                // Form i goes into page i, so the second tab control needs at least as many pages
                // as there are forms. TopLevel must be false before a Form can be added as a child
                // control.
                for (Int32 i = 0; i < _sub_forms.Length; i++)
                {
                    var tabPg = _sub_tab_ctr.TabPages[i];
                    ((Control)tabPg).Text = _sub_form_caps[i];
                    _sub_forms[i].TopLevel = false;
                    ((Control)tabPg).Controls.Add( _sub_forms[i] );
                    _sub_forms[i].BackColor = tabPg.BackColor;
                    _sub_forms[i].Dock = System.Windows.Forms.DockStyle.Fill;
                }
            }
            else if (_sub_forms != null && _sub_forms.Length > 0)
            {
                // Single form: firstTabPages holds the first control's pages sorted by TabIndex, so
                // parentPageIdx counts in tab order rather than in Controls order.
                _sub_forms[0].TopLevel = false;
                ((Control)firstTabPages[parentPageIdx]).Controls.Add( _sub_forms[0] );
                _sub_forms[0].BackColor = firstTabPages[parentPageIdx].BackColor;
                _sub_forms[0].Dock = System.Windows.Forms.DockStyle.Fill;
            }
        }

        internal void showSubForm(Int32 idx, Int32 subidx)
        {
            // A subidx past the end does nothing; a negative value is not rejected here.
            if (_sub_forms == null || subidx >= _sub_forms.Length)
            {
                return;
            }

            if (_sub_forms.Length > 1)
            {
                // If the page is already selected, the form is shown directly. Otherwise setting
                // SelectedIndex raises the wired SelectedIndexChanging and SelectedIndexChanged
                // handlers instead of calling Show here.
                if (_sub_tab_ctr.SelectedIndex == subidx)
                {
                    if ((_sub_forms[subidx] as EmbededForm).Visible == false)
                    {
                        (_sub_forms[subidx] as EmbededForm).Show( subidx );
                    }
                }
                else
                {
                    _sub_tab_ctr.SelectedIndex = subidx;
                }
            }
            else if ((_sub_forms[subidx] as EmbededForm).Visible == false)
            {
                (_sub_forms[subidx] as EmbededForm).Show( subidx );
            }
        }

        internal void hideSubForm(Int32 idx, Int32 subidx)
        {
            if (_sub_forms == null)
            {
                return;
            }
            // An out-of-range subidx, for example -1, acts as "hide all" and hides every form.
            if (subidx >= _sub_forms.Length || subidx < 0)
            {
                foreach (var f in _sub_forms)
                {
                    (f as EmbededForm).userHide();
                }
            }
            else
            {
                // With a single form, any valid subidx is already 0.
                if (_sub_forms.Length > 1)
                {
                    (_sub_forms[subidx] as EmbededForm).userHide();
                }
                else
                {
                    (_sub_forms[0] as EmbededForm).userHide();
                }
            }
        }

        internal void closeSubForms()
        {
            if (_sub_forms == null)
            {
                return;
            }
            foreach (var f in _sub_forms)
            {
                (f as EmbededForm).userClose();
            }
        }

        /// <summary>
        /// Parameters are matched to forms by position. For example, three forms with two
        /// parameters means forms 0 and 1 get parameters[0] and parameters[1], and form 2 gets
        /// null. A null array gives every form null.
        /// </summary>
        internal void rebuid_sub_forms(object[] parameters)
        {
            if (_sub_forms == null)
            {
                return;
            }

            List<object> param_list = new List<object>();
            if (parameters != null)
            {
                param_list.AddRange( parameters );
            }

            for (Int32 i = 0; i < _sub_forms.Length; i++)
            {
                if (param_list.Count > i)
                {
                    (_sub_forms[i] as EmbededForm).rebuildUi( param_list[i] );
                }
                else
                {
                    (_sub_forms[i] as EmbededForm).rebuildUi( null );
                }
            }
        }
    }
}
