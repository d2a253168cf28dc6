-- Sample data for trying MiroLor: 홍길동 (password changed: 1111), 김철수 (initial password: 5432),
-- the app's version row, three products, two open orders and a closed one.
DELETE FROM c_damsouser; DELETE FROM c_damsouser_log; DELETE FROM `0_app_init`; DELETE FROM c_product; DELETE FROM o_inlist;
DELETE FROM o_inchecklist; DELETE FROM o_inaddlist; DELETE FROM o_defectlist; DELETE FROM o_innotes; DELETE FROM oni_loglist;

INSERT INTO c_damsouser VALUES ('홍길동', '010-1234-5678', '1111', '물류팀', 'FALSE'), ('김철수', '010-9876-5432', '5432', '물류팀', 'TRUE');
INSERT INTO `0_app_init` VALUES ('MiroLor', 'db-server', '1.0.0', 'http://apps.example/mobileapp/MiroLor.apk', '');
INSERT INTO c_product VALUES ('8801111000011', 'P-0001', '새우깡', 'SH01', 'SH01.jpg', 'YES'),
    ('8801111000028', 'P-0002', '양파링', 'SH02', 'SH02.jpg', 'YES'), ('8801111000035', 'P-0003', '감자칩', 'SH03', 'SH03.jpg', 'YES');
INSERT INTO o_inlist (idx, d_day, orderno, palletno, barcode, quantity, main_q, carton, state_gb, end_gb) VALUES
    (1, '2026-12-09', 'PO-2026-0001', '1', '8801111000011', 10, 10, 1, 0, 0),
    (2, '2026-12-09', 'PO-2026-0001', '1', '8801111000028', 20, 20, 2, 0, 0),
    (3, '2026-12-09', 'PO-2026-0001', '2', '8801111000011', 5, 5, 1, 0, 0),
    (4, '2026-12-10', 'PO-2026-0002', '1', '8801111000035', 1200, 1200, 12, 0, 0),
    (5, '2026-12-01', 'PO-2026-0000', '1', '8801111000035', 7, 7, 1, 1, 1);
INSERT INTO o_inchecklist (idx, orderno, palletno, barcode, quantity, worker)
    SELECT idx, orderno, palletno, barcode, NULL, NULL FROM o_inlist;
INSERT INTO o_innotes VALUES ('PO-2026-0001', '오전 입고\n ----- \n'), ('PO-2026-0002', '');
