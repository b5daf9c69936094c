/*
 * Chooses which signed-in gamer the game belongs to, reads that gamer's profile, has them pick a
 * storage device, and then loads and saves two XML files (save data and options) in one container
 * on that device. All state is static and shared, and the constructor only hooks the sign-in and
 * sign-out events. SetCurrentGamer sets the state to BeginReadProfile. Each Update call then
 * starts the next async step, and the async callbacks move the state on until
 * StorageSelectionCompleted marks it Done and loads the files. Reads and writes go ahead only
 * while GamerReadComplete holds, and any failure is reported through ErrorStatus rather than
 * thrown.
 */
using System;
using System.IO;
using System.Xml.Serialization;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Storage;
using Microsoft.Xna.Framework.GamerServices;
using PrivaLix.Debug;

namespace RobotLegionLib
{	
	public class CurrentProfileHandler
	{
		/// <summary>
		/// Called with no arguments after each sign-in or sign-out event has been handled, when one
		/// is set.
		/// </summary>
		public delegate void ProfileStatusUpdateDelegate();
		
		/// <summary>
		/// A write is abandoned with NotEnoughSpace when the device reports fewer free bytes than
		/// this (16 × 1024 = 16,384).
		/// </summary>
		const long MINIMUM_REQ_FREE_SPACE = 1024*16;
		/// <summary>
		/// Name of the storage container that holds both robotSave.xml and robotOptions.xml.
		/// </summary>
		const string TITLE_NAME = "Robot Legions";
		
#region Drive state
		/// <summary>
		/// Each Begin state asks Update to start an async call. Update then moves to the matching
		/// in-progress state, so the same call is not started again on the next frame. The
		/// callbacks then move the state on to the next Begin state or to Done.
		/// </summary>
		enum GamerPrepStatus
		{
			None,
			BeginReadProfile,
			ReadingProfile,
			BeginChooseStorage,
			ChoosingStorage,
			Done
		}
		
        /// <summary>
        /// When not null, this replaces Guide.IsTrialMode as the answer to IsTrialMode.
        /// </summary>
        static TrialModeCounter				_trialModeCounter = null;
		static GamerPrepStatus				m_GamerPrepStatus = GamerPrepStatus.None;
		static GamerErrorStatus				m_GamerErrorStatus = GamerErrorStatus.None;
		static SignedInGamer				m_CurrentGamer = null;
		static GamerProfile					m_CurrentGamerProfile = null;
		static StorageDevice				m_CurrentStorageDevice = null;
		/// <summary>
		/// Set by both sign-in and sign-out handlers, and stays true until ResetProfileChangeCheck
		/// clears it.
		/// </summary>
		static bool							m_bProfileChangeDetected = false;
        /// <summary>
        /// Until EnableProfileAssignment sets this, UpdateProfileAssignment picks no gamer, even
        /// when the sign-in handler calls it.
        /// </summary>
        static bool							m_bProfileSettingEnabled = false;
        /// <summary>
        /// Becomes true once ReadGamerSaveData has run for the current gamer, and is reset by
        /// ClearCurrentGamer.
        /// </summary>
        static bool							_saveDataUpToDate = false;
        static RobotSaveData				_saveData = null;
        static RobotOptionData				_options = null;
        static ProfileStatusUpdateDelegate	_profileUpdateDelegate = null;
#endregion
		
		/// <summary>
		/// Because every field is static, building an instance overwrites the shared counter, turns
		/// automatic assignment off and clears the current gamer for the whole class.
		/// </summary>
		public CurrentProfileHandler(TrialModeCounter trialModeCounter)
		{
            _trialModeCounter = trialModeCounter;

            m_bProfileSettingEnabled = false;
			SignedInGamer.SignedIn += new EventHandler<SignedInEventArgs>(SignInHandler);
			SignedInGamer.SignedOut += new EventHandler<SignedOutEventArgs>(SignOutHandler);

			ClearCurrentGamer();
		}
		
        public static RobotSaveData SaveData
        {
            get
            {
                return _saveData;
            }
        }

        public static RobotOptionData Options
        {
            get
            {
                return _options;
            }
        }

		/// <summary>
		/// Has to be polled every frame; only the two Begin states do any work here, while the
		/// other states wait for a callback.
		/// </summary>
		public void Update()
		{
			switch (m_GamerPrepStatus)
			{
			case GamerPrepStatus.BeginReadProfile:
				// The state changes before the call is made, so the next Update does not start a
				// second profile read while this one is pending.
				m_GamerPrepStatus = GamerPrepStatus.ReadingProfile;
				m_CurrentGamer.BeginGetProfile(ProfileReadCompleted, m_CurrentGamer);
				break;
				
			case GamerPrepStatus.BeginChooseStorage:
				// The storage selector cannot open while the Guide is on screen, so the state
				// stays BeginChooseStorage and the next Update tries again.
				if (!Guide.IsVisible)
				{
					m_GamerPrepStatus = GamerPrepStatus.ChoosingStorage;
					// Guests use the selector overload that takes no player index; other gamers
					// open it for their own controller.
					if (m_CurrentGamer.IsGuest)
					{
						StorageDevice.BeginShowSelector(StorageSelectionCompleted, m_CurrentGamer);
					}
					else
					{
						StorageDevice.BeginShowSelector(m_CurrentGamer.PlayerIndex, StorageSelectionCompleted, m_CurrentGamer);
					}
				}
				break;
			}
		}
		
		/// <summary>
		/// The result is dropped if the gamer was cleared while the read was pending. A thrown
		/// exception or a null profile sets BeginReadProfile, so the next Update retries the read.
		/// </summary>
		private void ProfileReadCompleted(IAsyncResult ar)
		{	
			if (m_CurrentGamer != null)
			{
				try
				{
					m_CurrentGamerProfile = m_CurrentGamer.EndGetProfile(ar);
				}
				catch (Exception e)
				{
					m_CurrentGamerProfile = null;
				}
				
				if (m_CurrentGamerProfile == null)	
				{
					m_GamerPrepStatus = GamerPrepStatus.BeginReadProfile;
				}
				else
				{
					m_GamerPrepStatus = GamerPrepStatus.BeginChooseStorage;
				}
			}
		}
		
		/// <summary>
		/// A failed selection sends the state back to BeginChooseStorage and shows the selector
		/// again. Success marks prep Done before loading, because ReadGamerSaveData only reads
		/// once GamerReadComplete is true.
		/// </summary>
		private void StorageSelectionCompleted(IAsyncResult ar)
		{
			// As with the profile read, a selection that completes after the gamer was cleared
			// changes nothing.
			if (m_CurrentGamer != null)
			{
				bool bSelectionFailed = false;
				try
				{
					m_CurrentStorageDevice = StorageDevice.EndShowSelector(ar);
				}
				catch (Exception e)
				{
					bSelectionFailed = true;
				}
				
				if (bSelectionFailed)
				{
					m_GamerPrepStatus = GamerPrepStatus.BeginChooseStorage;
				}
				else
				{
					m_GamerPrepStatus = GamerPrepStatus.Done;
					
					ReadGamerSaveData();
				}
			}
		}
		
		
		/// <summary>
		/// Besides turning assignment on, this runs it at once, so a gamer who is already signed in
		/// gets picked straight away.
		/// </summary>
		public static void EnableProfileAssignment()
		{
			m_bProfileSettingEnabled = true;
			UpdateProfileAssignment();
		}
		
		/// <summary>
		/// Works only while assignment is enabled and no gamer is current. An index outside 0–4
		/// becomes -1, and then the first non-null signed-in gamer is taken. Otherwise only the
		/// gamer whose PlayerIndex casts to that index is taken; for example index 1 matches
		/// PlayerIndex.Two. If nobody matches, CurrentGamer stays null.
		/// </summary>
		public static void UpdateProfileAssignment()
		{
			if (m_bProfileSettingEnabled && CurrentGamer == null)
			{
				int mainGamerIndex = RobotGlobals.MainControllerIndex;
				if (mainGamerIndex < 0 || mainGamerIndex >= 5)
				{
					mainGamerIndex = -1;
				}
				
				// No main controller specified, use an arbitrary profile.
				if (mainGamerIndex == -1)
				{
					// Get the signed in gamers.
					foreach (SignedInGamer gamer in Gamer.SignedInGamers)
					{
						if (gamer != null)
						{
							// Set the current gamer.
							SetCurrentGamer(gamer);
							break;
						}
					}
				}
				// Main controller specified, use their profile.
				else
				{
					// Get the signed in gamers.
					foreach (SignedInGamer gamer in Gamer.SignedInGamers)
					{
						if (gamer != null && (int)gamer.PlayerIndex == mainGamerIndex)
						{
							// Set the current gamer.
							SetCurrentGamer(gamer);
							break;
						}
					}
				}
			}
		}
	
		/// <summary>
		/// A new sign-in can fill an empty current slot, but it never replaces a gamer who is
		/// already current.
		/// </summary>
		private void SignInHandler(object sender, SignedInEventArgs e)
		{
			m_bProfileChangeDetected = true;
			UpdateProfileAssignment();
			
			if (_profileUpdateDelegate != null)
			{
				_profileUpdateDelegate();
			}
		}
		
		
		/// <summary>
		/// Only the current gamer signing out resets prep and save data; any other sign-out just
		/// raises the change flag.
		/// </summary>
		private void SignOutHandler(object sender, SignedOutEventArgs e)
		{
			m_bProfileChangeDetected = true;
			if (m_CurrentGamer == e.Gamer)
			{
				ClearCurrentGamer();
			}
			
			if (_profileUpdateDelegate != null)
			{
				_profileUpdateDelegate();
			}
		}
		
		/// <summary>
		/// Clearing first drops the previous gamer's profile, device, errors and in-memory save
		/// data. A null gamer therefore leaves everything cleared, while a non-null gamer makes the
		/// next Update start the profile read.
		/// </summary>
		public static void SetCurrentGamer(SignedInGamer gamer)
		{
			// Clear what we were doing before.
			ClearCurrentGamer();
			
			// Set the current gamer.
			if (gamer != null)
			{
				m_CurrentGamer = gamer;
				m_GamerPrepStatus = GamerPrepStatus.BeginReadProfile;
			}
		}
		
		/// <summary>
		/// After this, GamerReadComplete is false, so every read and write is skipped until a new
		/// gamer finishes prep.
		/// </summary>
		public static void ClearCurrentGamer()
		{
			ClearErrorStatus();
			m_GamerPrepStatus = GamerPrepStatus.None;
            _saveDataUpToDate = false;
			m_CurrentGamer = null;
			m_CurrentGamerProfile = null;
			m_CurrentStorageDevice = null;
            ResetSaveData();
		}
        
        /// <summary>
        /// Swaps in fresh default objects rather than editing the old ones, and clears achievement
        /// progress when the achievements object exists.
        /// </summary>
        public static void ResetSaveData()
        {
            _saveData = new RobotSaveData();
			_options = new RobotOptionData();
            if (RobotGlobals.Achievements != null)
            {
                RobotGlobals.Achievements.ClearProgressData();
            }
        }
		
		public static void ClearErrorStatus()
		{
			m_GamerErrorStatus = GamerErrorStatus.None;
		}

		public static bool GamerSignedIn()
		{
			return m_CurrentGamer != null;
		}
		
		/// <summary>
		/// Returns true only when prep finished without error, the device is connected, and
		/// robotSave.xml is in the container, which is opened synchronously and disposed before
		/// returning.
		/// </summary>
		public static bool SaveDataExists()
		{
			bool bExists = false;
			
			if (GamerReadComplete && m_CurrentStorageDevice != null && m_CurrentStorageDevice.IsConnected)
			{
				StorageContainer container = OpenContainer(m_CurrentStorageDevice, TITLE_NAME);
				
				if (container.FileExists("robotSave.xml"))
				{
					bExists = true;
				}
				
				container.Dispose();
			}
			
			return bExists;
		}
		
		/// <summary>
		/// A file that is missing or unreadable leaves the existing object (the defaults from
		/// ResetSaveData) in place. A failed read sets ErrorStatus, which turns GamerReadComplete,
		/// and with it SaveDataReadComplete, false even though the up-to-date flag is set below.
		/// </summary>
		public static void ReadGamerSaveData()
        {
            if (GamerReadComplete)
            {
                RobotSaveData saveData = ReadSaveData<RobotSaveData>("robotSave.xml");
                if (saveData != null)
                {
                    _saveData = saveData;
                    RobotGlobals.Achievements.ReadProgressData(_saveData.AchievementProgress);
                }

                RobotOptionData options = ReadSaveData<RobotOptionData>("robotOptions.xml");
                if (options != null)
                {
                    _options = options;
                    _options.CommitValues();
                }

				_saveDataUpToDate = true;
            }

			
		}
		
		/// <summary>
		/// Achievement progress is copied into the save data first, so robotSave.xml holds the
		/// current progress. Neither write reports failure except through ErrorStatus.
		/// </summary>
		public static void WriteGamerSaveData()
		{
			if (GamerReadComplete)
			{
				_saveData.AchievementProgress = RobotGlobals.Achievements.WriteProgressData();
                WriteSaveData<RobotSaveData>(_saveData, "robotSave.xml");
                WriteSaveData<RobotOptionData>(_options, "robotOptions.xml");
			}
		}
		
		/// <summary>
		/// Returns default(T), which is null for the class types used here, in three cases: a
		/// missing or disconnected device (NoDevice), an absent file, or a failed deserialization
		/// (ReadError). On a failure the finally block still marks the attempt, but result was
		/// never assigned, so it stays default.
		/// </summary>
		private static T ReadSaveData<T>(string filename) where T : new()
        {
            T result = default(T);
            bool bReadSaveDataAttempted = false;
			
			if (m_CurrentStorageDevice != null && m_CurrentStorageDevice.IsConnected)
			{
				StorageContainer container = OpenContainer(m_CurrentStorageDevice, TITLE_NAME);
				
				XmlSerializer serializer = new XmlSerializer(typeof(T));
				
                if (container.FileExists(filename))
				{
					try
					{								
	                    // The reader is closed even when Deserialize throws.
	                    using (TextReader reader = new StreamReader(container.OpenFile(filename, FileMode.Open)))
	                    {
	                        result = (T)serializer.Deserialize(reader);
	                    }
					}
					catch (Exception e)
					{	
						m_GamerErrorStatus = GamerErrorStatus.ReadError;
					}
                    finally
                    {
                        bReadSaveDataAttempted = true;
                    }
				}
				
				container.Dispose();
			}
			else
			{
				m_GamerErrorStatus = GamerErrorStatus.NoDevice;
			}

            // Make sure the result is the default when no read was attempted.
            if (!bReadSaveDataAttempted)
            {
                result = default(T);
            }

			return result;
		}
		
		/// <summary>
		/// Errors never escape this method; the inner catch records WriteError for serialization
		/// failures. The outer catch covers failures while opening the container: it records
		/// NoDevice when the device is known to be disconnected, and WriteError otherwise.
		/// </summary>
		private static void WriteSaveData<T>(T saveDataItem, string filename) where T : new()
		{	
			try
			{
				StorageContainer container = OpenContainer(m_CurrentStorageDevice, TITLE_NAME);
				if (container != null && container.StorageDevice != null)
				{
					long nFreeSpace = container.StorageDevice.FreeSpace;
					if (nFreeSpace < MINIMUM_REQ_FREE_SPACE)
					{
						m_GamerErrorStatus = GamerErrorStatus.NotEnoughSpace;
						container.Dispose();
						return;
					}
					
					try
					{
						// Serializes with the instance's runtime type instead of typeof(T).
						XmlSerializer serializer = new XmlSerializer(saveDataItem.GetType());
		                // Create truncates, so a shorter document leaves none of the old one behind.
		                using (TextWriter writer = new StreamWriter(container.OpenFile(filename, FileMode.Create)))
		                {
		                    serializer.Serialize(writer, saveDataItem);
		                }
					}
					catch (Exception e)
					{
						m_GamerErrorStatus = GamerErrorStatus.WriteError;
					}
					finally
					{
						// Runs on success and on failure, so the container is disposed after every
						// write attempt that got this far.
						container.Dispose();
					}
				}
				else
				{
					m_GamerErrorStatus = GamerErrorStatus.NoDevice;
				}
			}
			catch (Exception e)
			{
				if (m_CurrentStorageDevice != null && !m_CurrentStorageDevice.IsConnected)
				{
					m_GamerErrorStatus = GamerErrorStatus.NoDevice;
				}
				else
				{
					m_GamerErrorStatus = GamerErrorStatus.WriteError;
				}
			}
		}
		
		public static bool IsTrialMode()
        {
            if (_trialModeCounter != null)
            {
                return _trialModeCounter.IsTrialMode;
            }
            return Guide.IsTrialMode;
		}
		
		/// <summary>
		/// Buying needs a current gamer who is signed in to Live; AttemptPurchase opens the
		/// marketplace only in that case.
		/// </summary>
		public static bool IsAbleToBuy()
		{
			return m_CurrentGamer !=null && m_CurrentGamer.IsSignedInToLive;
		}
		
		public static void AttemptPurchase()
		{
			if (IsAbleToBuy())
			{
				Guide.ShowMarketplace(CurrentGamer.PlayerIndex);
			}	
		}
		
		public static SignedInGamer CurrentGamer
		{
			get
			{
				return m_CurrentGamer;
			}
		}
		
		/// <summary>
		/// Any recorded error keeps this false, blocking reads and writes until ClearErrorStatus or
		/// ClearCurrentGamer resets it.
		/// </summary>
		public static bool GamerReadComplete
		{
			get
			{
				return (m_GamerPrepStatus == GamerPrepStatus.Done) && (m_GamerErrorStatus == GamerErrorStatus.None);
			}
		}
		
        /// <summary>
        /// Also needs ReadGamerSaveData to have run for the current gamer, not just prep to be
        /// finished.
        /// </summary>
        public static bool SaveDataReadComplete
        {
            get
            {
                return GamerReadComplete && _saveDataUpToDate;
            }
        }
		
		public static GamerErrorStatus ErrorStatus
		{
			get
			{
				return m_GamerErrorStatus;
			}
		}
		
		/// <summary>
		/// The change flag is only cleared here; polling ProfileChangeDetected leaves it set.
		/// </summary>
		public static void ResetProfileChangeCheck()
		{
			m_bProfileChangeDetected = false;
		}
		
		public static bool ProfileChangeDetected
		{
			get
			{
				return m_bProfileChangeDetected;
			}
		}

        public static ProfileStatusUpdateDelegate ProfileUpdateDelegate
        {
            get
            {
                return _profileUpdateDelegate;
            }
            set
            {
                _profileUpdateDelegate = value;
            }
        }
		
		public static bool IsDeviceValid()
		{
			return m_CurrentStorageDevice != null && m_CurrentStorageDevice.IsConnected;
		}
		
		/// <summary>
		/// Turns the async open into a blocking one by waiting on the wait handle, so the calling
		/// thread stalls until the container is ready. The caller owns the returned container and
		/// must Dispose it.
		/// </summary>
		private static StorageContainer OpenContainer(StorageDevice storageDevice, string saveGameName)
		{
		    IAsyncResult result = storageDevice.BeginOpenContainer(saveGameName, null, null);
			
		    // Wait for the WaitHandle to become signaled.
			result.AsyncWaitHandle.WaitOne();
		
			StorageContainer container = storageDevice.EndOpenContainer(result);
			result.AsyncWaitHandle.Close();
		
			return container;
		}
	}
}
