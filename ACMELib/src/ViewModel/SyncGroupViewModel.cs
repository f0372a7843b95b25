/*
 * Tracks which of a device's output channels belong to each of a fixed number of keyed sync
 * groups, keeps the remaining channels in a list sorted by channel number, and writes that
 * grouping into the channel data as link status. Setup rebuilds the groups, can fill them from
 * DefaultGroupSetting, then lists every channel not in a group as undefined. SetChToGroup then
 * moves one channel at a time between a group and the undefined list. The generic base holds the
 * per-channel snapshot dictionary that subclasses fill. AllSyncGroupDefine snapshots every
 * channel, marks link status and copies each group's main channel settings onto its other members.
 * StartSync and SetupChannelSyncStatus use parent without a null check, so parent must be set
 * first.
 */
using ACME.Base;
using ACME.Data;
using ACME.Interface;
using PropertyChanged;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;

namespace ACME.ViewModel
{
	/// <summary>
	/// The PropertyChanged weaver adds change notification to the auto-properties; Notify raises
	/// the event by hand for any given name.
	/// </summary>
	[AddINotifyPropertyChangedInterface]
	public abstract class SyncGroupViewModel<T> : ISyncGroupViewModel, INotifyPropertyChanged
	{
		public event PropertyChangedEventHandler PropertyChanged;

		public void Notify(string prop)
		{
			PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(prop));
		}

		/// <summary>
		/// Snapshot of channel values keyed by output channel number. SaveAllChannelOriginValue
		/// clears and refills it, and SaveOneChannelOriginValue adds or overwrites a single entry.
		/// </summary>
		public Dictionary<uint, T> SaveChannelOriginValue = new Dictionary<uint, T>();

		public MainViewModel parent { get; set; } = null;

		public virtual GroupType Type { get; set; } = GroupType.NONE;

		public virtual bool Disabled { get; set; } = false;

		public virtual bool Active { get; set; } = false;

		public bool AutoActive { get; set; } = false;

		public bool IsSuspend { get; set; } = false;

		public string name;

		public bool RelatePolicy { get; set; } = false;

		public bool RelateKeepDiff { get; set; } = true;

		public bool SupportRelate { get; set; } = true;

		public bool IncludeGain { get; set; } = false;

		public bool IncludeFilter { get; set; } = false;

		public bool IncludeEQ { get; set; } = false;

		public bool IncludeDelay { get; set; } = false;

		public bool SupportGain { get; set; } = false;

		public bool SupportFilter { get; set; } = false;

		public bool SupportEQ { get; set; } = false;

		public bool SupportUIConfig { get; set; } = false;

		public int GroupCount { get; set; } = 4;

		/// <summary>
		/// Each entry lists the channel numbers for the group at the same index in Defines.
		/// SetDefault reads it without a null check.
		/// </summary>
		public List<uint[]> DefaultGroupSetting { get; set; }

		public bool Inited;

		public bool IsUIUse = false;

		public GroupType ModelGroupType { get; set; } = GroupType.NONE;

		public ObservableCollection<OutputChannelItem> UnDefines { get; set; } = new ObservableCollection<OutputChannelItem>();

		public ObservableCollection<OutputChannelSyncGroup> Defines { get; set; } = new ObservableCollection<OutputChannelSyncGroup>();

		public SyncGroupViewModel(int count = 4)
		{
			GroupCount = count;
		}
		/// <summary>
		/// The order matters. ClearDefine moves the current items to UnDefines before the groups
		/// are replaced, so SetDefault can still find and reuse them. UnDefines is then cleared and
		/// rebuilt from the device's channels. Without device data, or when createUndefineItem is
		/// false, UnDefines ends up empty.
		/// </summary>
		public void Setup(bool setDefault, bool createUndefineItem)
		{
			ClearDefine();

			Defines.Clear();
			// Keys come from incrementing a character, so with the default count of 4 the groups
			// are "1", "2", "3" and "4".
			char chGroupKey = '1';
			for (int i = 0; i < GroupCount; i++)
			{
				Defines.Add(new OutputChannelSyncGroup() { Key = "" + chGroupKey, Items = new ObservableCollection<OutputChannelItem>() });
				chGroupKey++;
			}

			IDeviceData dataOfDevice = parent?.Context?.ActiveDeviceData;
			if (setDefault)
				SetDefault();

			UnDefines.Clear();
			if (dataOfDevice != null && createUndefineItem)
			{
				foreach (var x in dataOfDevice.OutputChannelDatas)
				{
					// Channels that SetDefault already placed are skipped. The second check keeps
					// a channel number from being listed twice.
					if (Defines.Any(y => y.Items.FirstOrDefault(z => z.ChNo == x.OutputChannelNo) != null) == false)
					{
						if (UnDefines.Any(xx => xx.ChNo == x.OutputChannelNo) == false)
							InsertIntoUndefine(new OutputChannelItem() { ChNo = x.OutputChannelNo, Name = x.DisplayChannelNo, BelongGroup = null, Description = "" });
					}
				}
			}
		}

		/// <summary>
		/// Removes the item from every group and clears BelongGroup. If Contains finds it already
		/// in UnDefines, it stays where it is. Otherwise it goes before the first entry with a
		/// larger ChNo. For example, inserting 3 into 0, 2, 5 puts it at index 2. An equal ChNo
		/// goes after the existing entry.
		/// </summary>
		public void InsertIntoUndefine(OutputChannelItem item)
		{
			foreach (var g in Defines)
			{
				if (g.Items.Contains(item))
					g.Items.Remove(item);
			}
			item.BelongGroup = null;
			if (UnDefines.Contains(item))
				return;
			for (int i = 0; i < UnDefines.Count; i++)
			{
				if (UnDefines[i].ChNo > item.ChNo)
				{
					UnDefines.Insert(i, item);
					return;
				}
			}
			UnDefines.Add(item);
		}

		public void ClearDefine()
		{
			foreach (var x in Defines)
			{
				// The loop runs over a copy because InsertIntoUndefine removes the item from
				// x.Items, which would break enumeration of the live collection.
				foreach (OutputChannelItem item in x.Items.ToList())
				{
					item.BelongGroup = null;
					if (!UnDefines.Contains(item))
						InsertIntoUndefine(item);
				}
				x.Items.Clear();
				x.MainChNo = null;
			}
		}

		public void SetEmpty()
		{
			IDeviceData dataOfDevice = parent?.Context?.ActiveDeviceData;
			if (dataOfDevice != null)
			{
				foreach (var x in dataOfDevice.OutputChannelDatas)
				{
					// An empty key sends each grouped channel back to UnDefines and resets its
					// link status. Channels that are in no group take the early-exit path.
					SetChToGroup(x.OutputChannelNo, ""); // need set here to clear link status
				}
			}
			foreach (var x in Defines)
				x.MainChNo = null;
		}

		/// <summary>
		/// Does nothing without device data. It also does nothing when the channel is already in
		/// groupKey, or when it is in no group and the key is empty. For example, moving channel 3
		/// from "1" to "2" removes it from "1", adds it to "2" and sets its link group to "2".
		/// </summary>
		public void SetChToGroup(uint chNo, string groupKey)
		{
			IDeviceData dataOfDevice = parent?.Context?.ActiveDeviceData;

			if (dataOfDevice != null)
			{
				// find the spec. channel in each group, if not group leave here then remove first
				OutputChannelSyncGroup df = Defines.FirstOrDefault(it => it.Items.Any(x => x.ChNo == chNo));

				OutputChannelItem item = null;
				bool exit = false;
				if (df != null)
				{
					if (df.Key != groupKey)
					{
						item = df.Items.FirstOrDefault(it => it.ChNo == chNo);
						df.Items.Remove(item);
					}
					else
						exit = true;
				}
				else
				{
					if (StringUtil.IsNullOrEmpty(groupKey) == true)
						exit = true;
					else
					{
						item = UnDefines.FirstOrDefault(it => it.ChNo == chNo);
						UnDefines.Remove(item);
					}
				}

				if (exit == false && item != null)
				{
					// The indexer is keyed by channel number, and the cast requires the entry to
					// be an OutputChannelData.
					OutputChannelData ch = (OutputChannelData)dataOfDevice.OutputChannelDatas[chNo];
					if (StringUtil.IsNullOrEmpty(groupKey) == true)
					{
						InsertIntoUndefine(item);
						switch (Type)
						{
							case GroupType.PAIR:
							case GroupType.ALL:
								ch.SyncLinkStatus.LinkingGroup = "";
								ch.SyncLinkStatus.Linking = false;
								break;
							case GroupType.DELAY:
								ch.DelayLinkStatus.LinkingGroup = "";
								ch.DelayLinkStatus.Linking = false;
								break;
							case GroupType.GAIN:
								ch.GainLinkStatus.LinkingGroup = "";
								ch.GainLinkStatus.Linking = false;
								break;
							default:
								break;
						}
					}
					else
					{
						OutputChannelSyncGroup dfx = Defines.FirstOrDefault(it => it.Key == groupKey);
						if (dfx != null)
						{
							dfx.Items.Add(item);
							item.BelongGroup = groupKey;
							// With Type NONE the item is moved, but no link status or snapshot is
							// written.
							if (Type != GroupType.NONE)
							{
								switch (Type)
								{
									case GroupType.PAIR:
									case GroupType.ALL:
										ch.SyncLinkStatus.LinkingGroup = groupKey;
										ch.SyncLinkStatus.Linking = true;
										break;
									case GroupType.DELAY:
										ch.DelayLinkStatus.LinkingGroup = groupKey;
										ch.DelayLinkStatus.Linking = true;
										break;
									case GroupType.GAIN:
										ch.GainLinkStatus.LinkingGroup = groupKey;
										ch.GainLinkStatus.Linking = true;
										break;
									default:
										break;
								}
								// Every member of the target group is snapshotted, not only the
								// new one. In AllSyncGroupDefine this overwrites the existing
								// members' saved values.
								foreach (OutputChannelItem ix in dfx.Items)
								{
									SaveOneChannelOriginValue(dataOfDevice.OutputChannelDatas[ix.ChNo]);
								}
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Setup(false, false) gives the target empty groups with the same count and an empty
		/// undefined list. The items are then recreated, so the two models share no
		/// OutputChannelItem instances. Groups are matched by key, and a group missing in the
		/// target is skipped.
		/// </summary>
		public void CloneTo(ISyncGroupViewModel model)
		{
			model.parent = parent;
			model.GroupCount = GroupCount;

			model.RelatePolicy = RelatePolicy;
			model.SupportRelate = SupportRelate;
			model.IncludeEQ = IncludeEQ;
			model.IncludeFilter = IncludeFilter;
			model.IncludeGain = IncludeGain;
			model.DefaultGroupSetting = DefaultGroupSetting;
			model.SupportUIConfig = SupportUIConfig;
			model.SupportGain = SupportGain;
			model.SupportFilter = SupportFilter;
			model.SupportEQ = SupportEQ;

			model.Setup(false, false);

			foreach (var x in UnDefines)
			{
				model.UnDefines.Add(new OutputChannelItem() { ChNo = x.ChNo, Name = x.Name, Description = x.Description });
			}

			foreach (var x in Defines)
			{
				OutputChannelSyncGroup y = model.Defines.FirstOrDefault(it => it.Key == x.Key);
				if (y == null)
					continue;
				foreach (var z in x.Items)
				{
					y.Items.Add(new OutputChannelItem() { ChNo = z.ChNo, Name = z.Name, Description = z.Description, BelongGroup = x.Key });
				}
				y.MainChNo = x.MainChNo;
			}
		}

		void ISyncGroupViewModel.Suspend(bool stopNotAutoActive)
		{
			IsSuspend = true;
			// Active is cleared only when stopNotAutoActive is true and AutoActive is false. In
			// every other case it keeps its value.
			Active = stopNotAutoActive && AutoActive == false ? false : Active;
		}
		
		public void Resume(bool refreshSaveOriginValue)
		{
			IsSuspend = false;
		}

		protected abstract T GetOriginValue(uint chNo, OutputChannelData chData);
		protected abstract void SaveAllChannelOriginValue(IDeviceData deviceData);
		protected abstract void SaveOneChannelOriginValue(IOutputChannelData channelData);
		public abstract void SetDefault();
		public abstract void StartSync(IDeviceData deviceData);
		public abstract void SetupChannelSyncStatus(IDeviceData deviceData);
	}

	/// <summary>
	/// The ALL sync group uses four groups and includes gain, filter and EQ but not delay.
	/// </summary>
	public class AllSyncGroupDefine : SyncGroupViewModel<OutputChannelData>
	{
		public AllSyncGroupDefine()
			: base(4)
		{
			IncludeGain = IncludeFilter = IncludeEQ = true;
			IncludeDelay = false;
		}
		/// <summary>
		/// Reads always return ALL, whatever is assigned, so the switches in SetChToGroup update
		/// SyncLinkStatus.
		/// </summary>
		public override GroupType Type
		{
			get { return GroupType.ALL; }
		}

		public int UIType { get; set; }

		protected override OutputChannelData GetOriginValue(uint chNo, OutputChannelData chData)
		{
			return chData;
		}

		/// <summary>
		/// SyncState stays MULTI only while this runs; the finally block restores IDLE even if a
		/// copy throws. The snapshot is taken before any copy, so it holds the values from before
		/// the sync.
		/// </summary>
		public override void StartSync(IDeviceData deviceData)
		{
			parent.SyncPairGroupVM.Active = false;
			Active = true;
			parent.SyncState = DeviceSyncState.MULTI;
			try
			{
				SaveAllChannelOriginValue(deviceData);

				SetupChannelSyncStatus(deviceData);

				if (RelatePolicy == false)
				{
					foreach (OutputChannelSyncGroup grp in Defines)
					{
						// A group needs at least two items to have anything to copy. MainChNo
						// falls back to the first item when it is null or no longer a member.
						if (grp.Items.Count <= 1)
							continue;
						if (grp.MainChNo == null 
							||	grp.Items.Any(it => it.ChNo == grp.MainChNo) == false
							)
							grp.MainChNo = grp.Items[0].ChNo;

						foreach (OutputChannelItem item in grp.Items)
						{
							if (item.ChNo == grp.MainChNo)
								continue;
							// The two trailing flags follow IncludeFilter and IncludeGain. The EQ
							// copy below sets only the second flag.
							if (IncludeFilter == true || IncludeGain == true)
							{
								deviceData.OutputChannelDatas[grp.MainChNo.Value]
									.CopyTo(deviceData.OutputChannelDatas[item.ChNo],
										false, false, IncludeFilter, IncludeGain);
							}

							// The EQ copy runs under the USING working state and is followed by a
							// batch EQ write for the target channel only.
							if (IncludeEQ == true)
							{
								parent.Context.Controller.WorkingState = DeviceWorkingState.USING;
								deviceData.OutputChannelDatas[grp.MainChNo.Value].CopyTo(deviceData.OutputChannelDatas[item.ChNo], false, true, false, false);
								parent.Context.Controller.WorkingState = DeviceWorkingState.IDLE;
								parent.Context.Controller.WriteBatchEQ(item.ChNo);
							}
						}
					}

					// The device is refreshed once, after all groups have been copied.
					parent.Context.Controller.DoRefresh();
				}

				parent.Notify("InSync");
				parent.Notify("InPairSyncMode");
				parent.Notify("InAllSyncMode");
			}
			finally
			{
				parent.SyncState = DeviceSyncState.IDLE;
			}
		}

		#region save organized channel value
		protected override void SaveAllChannelOriginValue(IDeviceData deviceData)
		{
			SaveChannelOriginValue.Clear();
			foreach (var x in deviceData.OutputChannelDatas)
			{
				// Each snapshot is a new OutputChannelData filled by a copy with all four flags
				// set.
				SaveChannelOriginValue[x.OutputChannelNo] = new OutputChannelData(x.OutputChannelNo, deviceData.DataDescription);
				x.CopyTo(SaveChannelOriginValue[x.OutputChannelNo], true, true, true, true);
			}
		}

		/// <summary>
		/// Every channel is reset first, so channels that have left a group lose their old status.
		/// Members with ChNo at or above OutCount are skipped.
		/// </summary>
		public override void SetupChannelSyncStatus(IDeviceData deviceData)
		{
			foreach (var x in deviceData.OutputChannelDatas)
			{
				if (x is OutputChannelData ch)
				{
					ch.SyncLinkStatus.Linking = false;
					ch.SyncLinkStatus.LinkingGroup = "";
				}
			}

			foreach (OutputChannelSyncGroup x in Defines)
			{
				foreach (OutputChannelItem y in x.Items)
				{
					if (y.ChNo < deviceData.OutCount)
					{
						OutputChannelData ch = (OutputChannelData)deviceData.OutputChannelDatas[y.ChNo];
						ch.SyncLinkStatus.LinkingGroup = x.Key;
						ch.SyncLinkStatus.Linking = true;
					}
				}
			}
			parent.SetAffected();
		}

		protected override void SaveOneChannelOriginValue(IOutputChannelData channelData)
		{
			if (SaveChannelOriginValue.ContainsKey(channelData.OutputChannelNo) == false)
			{
				// A missing entry is created with the active device's description. An existing
				// entry is overwritten by the copy.
				SaveChannelOriginValue[channelData.OutputChannelNo] = new OutputChannelData(channelData.OutputChannelNo, parent.Context.ActiveDeviceData.DataDescription);
			}
			channelData.CopyTo(SaveChannelOriginValue[channelData.OutputChannelNo], true, true, true, true);
		}
		#endregion

		/// <summary>
		/// Each channel goes to the first default entry that contains it, by index. For example,
		/// with entries [0,1] and [2,3], channel 2 gets index 1 and so group "2". The item is taken
		/// from UnDefines, else from its current group, else created new. Channels in no entry stay
		/// where they are. The index must be less than the number of groups.
		/// </summary>
		public override void SetDefault()
		{
			IDeviceData dataOfDevice = parent?.Context?.ActiveDeviceData;
			if (dataOfDevice != null)
			{
				foreach (var item in dataOfDevice.OutputChannelDatas)
				{
					// get first checked group
					int checkedidx = DefaultGroupSetting.FindIndex(it => it.Contains(item.OutputChannelNo));
					if (checkedidx >= 0)
					{
						OutputChannelItem ox = UnDefines.FirstOrDefault(it => it.ChNo == item.OutputChannelNo);
						if (ox != null)
						{
							UnDefines.Remove(ox);
							ox.BelongGroup = Defines[checkedidx].Key;
							Defines[checkedidx].Items.Add(ox);
						}
						else
						{
							OutputChannelSyncGroup dfx = Defines.FirstOrDefault(x => x.Items.Any(it => it.ChNo == item.OutputChannelNo));
							if (dfx != null)
							{
								OutputChannelItem iox = dfx.Items.FirstOrDefault(it => it.ChNo == item.OutputChannelNo);
								dfx.Items.Remove(iox);
								iox.BelongGroup = Defines[checkedidx].Key;
								Defines[checkedidx].Items.Add(iox);
							}
							else
							{
								OutputChannelItem newItem = new OutputChannelItem { ChNo = item.OutputChannelNo, Name = item.DisplayChannelNo, BelongGroup = Defines[checkedidx].Key, Description = "" };
								Defines[checkedidx].Items.Add(newItem);
							}
						}
					}
				}
				// The main channel of each non-empty group becomes its first item.
				foreach (OutputChannelSyncGroup grp in Defines.Where(it => it.Items.Count > 0))
				{
					grp.MainChNo = grp.Items[0].ChNo;
				}
			}
		}

	}
}
