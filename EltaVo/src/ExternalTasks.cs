/*
 * Builds and maintains the table, keyed by task ID, of links between a project's own tasks and
 * placeholder tasks that stand for tasks in other project files. ComputeExternalDifferences walks
 * every real task's successors and predecessors to find placeholders. It opens each referenced
 * file once, pairs each placeholder with its remote task, and then scans the opened files for
 * tasks that link back into this project. GetExternalLinkedTaskFromList is the shared
 * lookup-or-create step behind every link added. ReComputeExternalDifferences re-targets existing
 * links when an external file's path changes.
 */
using Velvario.MPPPCL.Mpp;

namespace EltaVo {

	public class ExternalTasks {

		/// <summary>
		/// Does nothing if either path is null. Only links whose placeholder points at the old path
		/// are recomputed against the newly opened file and given the new path. Placeholders for
		/// other files are left as they were.
		/// </summary>
		public static void ReComputeExternalDifferences(MPPFile file, string oldExternalFilePath, string newExternalFilePath) { 
			if ((oldExternalFilePath == null) || (newExternalFilePath == null)) {
				return;
			}

			var newExternalFile = new MPPFile(StreamUtils.GetReadStream(newExternalFilePath), newExternalFilePath, file.Lang, true);
			newExternalFile.OptionsViewDate = file.OptionsViewDate;

			foreach (ExternalLinkedTask externalLinkedTasks in file.ExternalLinkedTasks.GetValueList()) {
				foreach (ExternalLink linkTask in externalLinkedTasks.ExternalLinks) {
					if (linkTask.LocalTask.ExternalProjectPath == oldExternalFilePath) {
						linkTask.RecomputeDifferences(newExternalFile);
						linkTask.LocalTask.ExternalProjectPath = newExternalFilePath;
					}
				}
			}
		}

		public static void ComputeExternalDifferences(MPPFile file) {
			// Replaces the table outright, so every call rebuilds all links from scratch and
			// entries from an earlier call are dropped.
			file.ExternalLinkedTasks = new Velvario.MPPPCL.Support.Collections.SortedList();


			MPPFile externalMppFile = null;
			// Cache of opened external files keyed by path, so each file is opened at most once
			// per call. The same set is read in the second pass and disposed at the end.
			var externalMppFileDict = new System.Collections.Generic.Dictionary<string, MPPFile>();
			foreach (Task task in file.AllTasks) {
				// Placeholders themselves are skipped; only real local tasks are scanned for
				// relations that reach a placeholder.
				if (task.IsNull || task.ExternalTask.Bool) {
					continue;
				}

				if (task.Successors != null && task.Successors.Count > 0) {
					foreach (MPPRelation successorRelation in task.Successors) {
						Task successorTask = successorRelation.RelTask;
						if (successorTask.ExternalTask.Bool) {
							// The entry is keyed by the real local task, not the placeholder, and
							// is created on its first external link.
							ExternalLinkedTask externalLinkedTask = GetExternalLinkedTaskFromList(file, task, true);
							externalMppFile = null;
							var successorExternalProjectPath = successorTask.ExternalProjectPath;

							// A cached path fills externalMppFile through TryGetValue. A null path
							// leaves it null. A missing file or an MPXException also leaves it
							// null and adds nothing to the cache, so that path is tried again at
							// its next link.
							if (successorExternalProjectPath != null && (!externalMppFileDict.TryGetValue(successorExternalProjectPath, out externalMppFile))) {
								try {
									//01252010 this is bad. There is an external task that has a project path that doesn't exist.
									if (System.IO.File.Exists(successorExternalProjectPath)) {
										externalMppFile = new MPPFile(StreamUtils.GetReadStream(successorExternalProjectPath), successorExternalProjectPath, file.Lang, true);
										externalMppFile.OptionsViewDate = file.OptionsViewDate;
										externalMppFileDict.Add(successorExternalProjectPath, externalMppFile);
									} else {
										externalMppFile = null;
									}

								} catch (MPXException ex) {
									externalMppFile = null;
								}
							}
							// The placeholder is flagged even when its file could not be opened;
							// in that case the link is stored with a null remote task.
							successorTask.ExternalSuccessor = new MPPBool(file, true);
							if (externalMppFile != null) {
								Task correspondingTask = externalMppFile.getTaskByID(successorTask.ExternalTask_ID);
								externalLinkedTask.addExternalLink(successorTask, correspondingTask, successorRelation, LinkType.Successor);
							} else {

								externalLinkedTask.addExternalLink(successorTask,  //local task
								null,                         				//corresponding remote task
								successorRelation,                    //relationship
								LinkType.Successor);               //link type
							}
						}
					}
				}

				if (task.Predecessors != null && task.Predecessors.Count > 0) {
					foreach (MPPRelation predecessorRelation in task.Predecessors) {
						Task predecessorTask = predecessorRelation.RelTask;
						if (predecessorTask.ExternalTask.Bool) {
							// Mirrors the successor branch, flagging ExternalPredecessor and
							// recording LinkType.Predecessor.
							ExternalLinkedTask externalLinkedTask = GetExternalLinkedTaskFromList(file, task, true);
							externalMppFile = null;
							string sPredecessorExternalProjectPath = predecessorTask.ExternalProjectPath;
							if (sPredecessorExternalProjectPath != null && (!externalMppFileDict.TryGetValue(sPredecessorExternalProjectPath, out externalMppFile))) {
								try {
									if (System.IO.File.Exists(sPredecessorExternalProjectPath)) {
										externalMppFile = new MPPFile(StreamUtils.GetReadStream(sPredecessorExternalProjectPath), sPredecessorExternalProjectPath, file.Lang, false);
										externalMppFile.OptionsViewDate = file.OptionsViewDate;
										externalMppFileDict.Add(sPredecessorExternalProjectPath, externalMppFile);
									} else {
										externalMppFile = null;
									}
								} catch (MPXException ex) {
									externalMppFile = null;
								}
							}
							predecessorTask.ExternalPredecessor = new MPPBool(file, true);
							if (externalMppFile != null) {
								Task correspondingTask = externalMppFile.getTaskByID(predecessorTask.ExternalTask_ID);
								externalLinkedTask.addExternalLink(predecessorTask, correspondingTask, predecessorRelation, LinkType.Predecessor);
							} else {
								externalLinkedTask.addExternalLink(predecessorTask,  	//local task
								null,
								predecessorRelation,  //relationship
								LinkType.Predecessor);   //link type
							}
						}
					}
				}
			}

			// I think we also have to do the local tasks that link to the external tasks.
			Task externalTask;
			// Second pass. For each real task in each opened file, it finds the local placeholder
			// standing for it: the same project path and a matching ExternalTask_UID. The first
			// match wins.
			foreach (MPPFile xfile in externalMppFileDict.Values) {
				foreach (Task ytask in xfile.AllTasks) {
					externalTask = null;
					//really they don't link to external tasks. But external tasks have to link to them.
					if (ytask.IsNull || ytask.ExternalTask.Bool) {
						continue;
					}

					foreach (Task localTask in file.AllTasks) {
						if (localTask.IsNull || !localTask.ExternalTask.Bool) { continue; }

						if (!(xfile.ProjectPath.Equals(localTask.ExternalProjectPath))) { continue; }

						if (!(ytask.UniqueID == localTask.ExternalTask_UID)) { continue; }

						externalTask = localTask;
						break;
					}

					if (externalTask != null) {
						// The remote task's successors make its local placeholder a predecessor of
						// them, and the reverse, hence the swapped link types.
						LookForNewLinks(file, xfile, ytask, externalTask, ytask.Successors, LinkType.Predecessor);
						LookForNewLinks(file, xfile, ytask, externalTask, ytask.Predecessors, LinkType.Successor);
					}
				}
			}

			// Disposal waits until both passes are done, because the second pass still reads these
			// files.
			foreach (MPPFile XfileToBeDisposed in externalMppFileDict.Values) {
				XfileToBeDisposed.Dispose();
			}

			// check whether automatic accept of external changes; if yes, accept the differences
			//this has to be done after ExternalLinkedTasks are computed
			if (file.ProjectHeader.AutoAcceptExternalChanges) {
				file.AcceptAllDifferences();
			}
		}


		/// <summary>
		/// For each relation of the remote task mTask whose related task is a placeholder pointing
		/// back at this project, it finds the owned task by ExternalTask_ID and skips it if absent.
		/// It then adds a link with a null relation unless the owned task's entry already holds one
		/// whose placeholder refers to mFile and mTask's UniqueID. This prevents duplicates of
		/// links found in the first pass.
		/// </summary>
		internal static void LookForNewLinks(MPPFile file, MPPFile mFile, Task mTask, Task correspondingLocalTask, MPPRelationList RelationList, LinkType linkType) {
			if (RelationList == null || RelationList.Count == 0) {
				return;
			}

			foreach (MPPRelation mr in RelationList) {
				Task remoteTask = mr.RelTask;
				if (remoteTask.ExternalTask.Bool && remoteTask.ExternalProjectPath != null && remoteTask.ExternalProjectPath.Equals(file.ProjectPath)) {

					Task ownedTask = file.getTaskByID(remoteTask.ExternalTask_ID);
					if (ownedTask == null) {
						continue;
					}
					bool foundExisting = false;
					ExternalLinkedTask extTask = GetExternalLinkedTaskFromList(file, ownedTask, true);

					foreach (ExternalLink elink in extTask.ExternalLinks) {

						if (string.Equals(elink.LocalTask.ExternalProjectPath, mFile.ProjectPath) && mTask.UniqueID == elink.LocalTask.ExternalTask_UID) {
							foundExisting = true;
							break;
						}
					}

					if (!foundExisting) {
						extTask.addExternalLink(correspondingLocalTask, mTask, null, linkType, true);
					}
				}
			}
		}



		/// <summary>
		/// Creates the table lazily when null and returns the entry stored under sourceTask.ID. If
		/// none exists, it creates and stores one only when createIfNotExists is true; otherwise it
		/// returns null.
		/// </summary>
		internal static ExternalLinkedTask GetExternalLinkedTaskFromList(MPPFile file, Task sourceTask, bool createIfNotExists) {

			ExternalLinkedTask externalLinkedTask = null;

			if (file.ExternalLinkedTasks == null) {
				file.ExternalLinkedTasks = new Velvario.MPPPCL.Support.Collections.SortedList();
			}
			if (file.ExternalLinkedTasks.ContainsKey(sourceTask.ID)) {
				externalLinkedTask = (ExternalLinkedTask)file.ExternalLinkedTasks[sourceTask.ID];
			} else {
				if (createIfNotExists) {
					//Create a new external task for the file
					externalLinkedTask = new ExternalLinkedTask(file, sourceTask);
					file.ExternalLinkedTasks.Add(sourceTask.ID, externalLinkedTask);
				}
			}
			return externalLinkedTask;
		}
	}
}
