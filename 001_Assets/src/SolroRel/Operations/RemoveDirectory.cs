/*
 * Removes a directory by renaming it to dir + CopyFile.BACKUP_SUFFIX; Undo renames it back,
 * OnCompleted deletes it with its content. A missing directory is only a warning.
 */
using System;
using System.IO;

namespace SolroRel.Operations
{
    public class RemoveDirectory : IOperation
    {
        private string _dir;

        public RemoveDirectory()
        {
        }

        public RemoveDirectory(string dir)
        {
            _dir = dir;
        }

        public string Command
        {
            get { return GetType().Name; }
        }

        public string[] ArgsOfCommand
        {
            get { return new string[] { _dir ?? string.Empty }; }
        }

        public void OnCreate(string[] args)
        {
            _dir = args != null && args.Length > 0 ? args[0] : null;
        }

        private string Backup
        {
            get { return _dir.TrimEnd('/', '\\') + CopyFile.BACKUP_SUFFIX; }
        }

        public OperationResult Execute()
        {
            if (string.IsNullOrEmpty(_dir) || !Directory.Exists(_dir))
            {
                return new OperationResult(OperationState.OS_WARNING, string.Format("RemoveDirectory: directory not found, dir={0}", _dir));
            }
            try
            {
                if (Directory.Exists(Backup))
                {
                    Directory.Delete(Backup, true);
                }
                Directory.Move(_dir, Backup);
            }
            catch (Exception e)
            {
                return new OperationResult(OperationState.OS_ABORT, string.Format("RemoveDirectory: {0} failed: {1}", _dir, e.Message));
            }
            return OperationResult.Succeeded;
        }

        public OperationResult Undo()
        {
            try
            {
                if (!string.IsNullOrEmpty(_dir) && Directory.Exists(Backup) && !Directory.Exists(_dir))
                {
                    Directory.Move(Backup, _dir);
                }
            }
            catch (Exception e)
            {
                return new OperationResult(OperationState.OS_ABORT, string.Format("RemoveDirectory: undo {0} failed: {1}", _dir, e.Message));
            }
            return OperationResult.Succeeded;
        }

        public OperationResult OnCompleted()
        {
            try
            {
                if (!string.IsNullOrEmpty(_dir) && Directory.Exists(Backup))
                {
                    Directory.Delete(Backup, true);
                }
            }
            catch (Exception e)
            {
                return new OperationResult(OperationState.OS_WARNING, string.Format("RemoveDirectory: backup of {0} not deleted: {1}", _dir, e.Message));
            }
            return OperationResult.Succeeded;
        }
    }
}
