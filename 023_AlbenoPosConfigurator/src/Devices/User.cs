namespace Albeno.Pos.Configurator.Devices {
    using System;

    /// <summary>
    /// The operator a driver signs in with: number, name and password.
    /// </summary>
    internal class User {
        private readonly UInt32 ptr;
        private readonly String name;
        private readonly String password;

        public User(UInt32 ptr, String name, String password) {
            this.ptr = ptr;
            this.name = name;
            this.password = password;
        }

        public UInt32 Ptr { get { return ptr; } }
        public String Name { get { return name; } }
        public String Password { get { return password; } }
    }
}
