/*
 * Edits sync-group settings on a local copy. InitShow clones the shared Vm into VmLocal, which
 * becomes the DataContext, so edits, Default and Empty touch only the copy. Start writes the copy
 * back into Vm and then fires DoStartSync, Cancel discards it, and Stop closes and fires
 * DoEndSync. Vm must be set before InitShow.
 */
using ACME.Interface;
using ACME.ViewModel;
using System;
using System.Linq;
using System.Windows;

namespace ACME.UIBase
{
    public class SyncGroupViewBase : DialogViewBase
    {

        public ISyncGroupViewModel Vm;
        public Action DoEndSync;
        public Action DoStartSync;
        protected ISyncGroupViewModel VmLocal;

        public override void InitShow(IContext ctx)
        {
            context = ctx;
            base.InitShow(ctx);

            // The copy's type follows Vm.Type: All gives AllSyncGroupDefine, and any other type
            // gives PairSyncGroupDefine.
            if (Vm.Type == GroupType.All)
                VmLocal = new AllSyncGroupDefine();
            else
                VmLocal = new PairSyncGroupDefine();
            VmLocal.Type = GroupType.None;
            Vm.CloneTo(VmLocal);

            this.DataContext = VmLocal;
        }

        protected void Cancel_Button_Click(object sender, RoutedEventArgs e)
        {
            CloseMe();
        }

        protected virtual void Start_Button_Click(object sender, RoutedEventArgs e)
        {
            CloseMe();
            // Channels in UnDefines get the empty group key, which takes them out of any group;
            // grouped channels then get their group's key.
            foreach(var itm in VmLocal.UnDefines)
                Vm.SetChToGroup(itm.ChNo, "");
            foreach (var grp in VmLocal.Defines)
            {
                foreach (var itm in grp.Items)
                    Vm.SetChToGroup(itm.ChNo, grp.Key);
                // MainChNo is copied only when Vm already has a group with the same key; groups
                // that exist only in the copy get channel assignments but no main channel.
                var vmGroup = Vm.Defines.FirstOrDefault(x => x.Key == grp.Key);
                if(vmGroup!=null)
                    vmGroup.MainChNo = grp.MainChNo;
            }
            Vm.RelatePolicy = VmLocal.RelatePolicy;
            Vm.IncludeEQ = VmLocal.IncludeEQ;
            Vm.IncludeFilter = VmLocal.IncludeFilter;
            Vm.IncludeGain = VmLocal.IncludeGain;
            Vm.IncludeDelay = VmLocal.IncludeDelay;
            DoStartSync?.Invoke();
        }

        protected void Stop_Button_Click(object sender, RoutedEventArgs e)
        {
            CloseMe();
            DoEndSync?.Invoke();
        }

        protected void Default_Button_Click(object sender, RoutedEventArgs e)
        {
            VmLocal.SetDefault();
        }

        protected void Empty_Button_Click(object sender, RoutedEventArgs e)
        {
            VmLocal.SetEmpty();
        }


    }
}
