namespace UnityEngine { public static class Placeholder { } }
