"""Runs every test_* function of the tests/test_*.py modules; ends with 'N passed, N failed'."""
import glob
import importlib
import os
import sys
import traceback

sys.path.insert(0, os.path.dirname(os.path.abspath(__file__)))
passed = failed = 0
for path in sorted(glob.glob(os.path.join(os.path.dirname(os.path.abspath(__file__)), "test_*.py"))):
    module = importlib.import_module(os.path.basename(path)[:-3])
    for name in [n for n in vars(module) if n.startswith("test_")]:
        try:
            getattr(module, name)()
            passed += 1
            print("PASS %s.%s" % (module.__name__, name))
        except Exception:
            failed += 1
            print("FAIL %s.%s\n%s" % (module.__name__, name, traceback.format_exc()))
print("%d passed, %d failed" % (passed, failed))
sys.exit(1 if failed else 0)
