-- Seed data for trying every job by hand. Log in as D001 (张医生, 内科 0301, all rights) with
-- patient P001 visit 2 (in-patient, in hospital) or patient P002 visit 1 (out-patient).

INSERT INTO dept_dict (dept_code, dept_name) VALUES
    ('0301', '内科'),
    ('0302', '外科');

INSERT INTO users (user_id, user_name, dept_code, user_role, user_power) VALUES
    ('D001', '张医生', '0301', 'Doctor', 'Modify'),
    ('D002', '李医生', '0301', 'Doctor', 'Modify'),
    ('D003', '赵医生', '0302', 'Doctor', 'Modify'),
    ('N001', '陈护士', '0301', 'Nurse', 'Modify'),
    ('S001', '孙实习', '0301', 'Doctor', 'Modify');

-- D001 holds every right; S001 none; the others the everyday ones (no archive, rollback, edit all,
-- department templates or element/picture library management).
INSERT INTO user_rights (user_id, right_code)
SELECT 'D001', r FROM unnest(ARRAY['JalleRixtem', 'CreateDocument', 'OpenDocument', 'OpenHistoryDocument',
    'SaveDocument', 'EditDocument', 'EditDeptDocument', 'EditAllDocument', 'DeleteDocument', 'PrintDocument',
    'ExportDocument', 'ArchiveDocument', 'RollbackDocument', 'CopyToDocument', 'EditTemplet', 'EditDeptTemplet',
    'TempletSystem', 'SearchSystem', 'ManageDeptElement', 'ManageAllElement', 'ManageDeptPicture',
    'ManageAllPicture']) AS r;
INSERT INTO user_rights (user_id, right_code)
SELECT u, r FROM unnest(ARRAY['D002', 'D003', 'N001']) AS u,
    unnest(ARRAY['JalleRixtem', 'CreateDocument', 'OpenDocument', 'OpenHistoryDocument', 'SaveDocument',
    'EditDocument', 'EditDeptDocument', 'DeleteDocument', 'PrintDocument', 'ExportDocument', 'CopyToDocument',
    'EditTemplet', 'TempletSystem']) AS r;

INSERT INTO system_options (option_name, option_value) VALUES
    ('HospitalName', '示例医院'),
    ('CertCode', 'DEMO-0000'),
    ('DefaultEditor', 'Baodian'),
    ('DefaultFontName', '宋体'),
    ('DefaultFontSize', '10.5'),
    ('DefaultLineSpace', '1'),
    ('DisplayEditHistory', 'true'),
    ('DocTimeFormat', 'yyyy-MM-dd HH:mm'),
    ('EditTraceEnabled', 'true'),
    ('NeedCheckTemplet', 'false'),
    ('ShowAsRecordTime', 'false'),
    ('WritingBySerial', 'true'),
    ('BindDateFormat', 'yyyy-MM-dd'),
    ('BindTimeFormat', 'yyyy-MM-dd HH:mm'),
    ('DocEx.SaveAsHtml', 'true'),
    ('DocEx.SaveAsPdf', 'false');

INSERT INTO patients (patient_id, patient_name, gender, gender_code, birth_time, birth_place, marital,
    marital_code, family_addr, work_unit, occupation, occupation_code, race_code, race_name, confid_code) VALUES
    ('P001', '王小明', '男', '1', '1968-05-12', '北京市', '已婚', '2', '北京市海淀区学院路1号',
     '示例机械厂', '工人', '24', '01', '汉族', ''),
    ('P002', '李红', '女', '2', '1990-11-03', '天津市', '未婚', '1', '天津市南开区长江道8号',
     '示例中学', '教师', '13', '01', '汉族', '');

-- P001: an earlier in-patient stay (visit 1, discharged) and the current one (visit 2).
-- P002: one out-patient visit.
INSERT INTO visits (patient_id, visit_id, visit_type, visit_time, dept_code, inp_id, bed_code, ward_code,
    ward_name, care_code, care_name, diagnosis, charge_type, discharge_time) VALUES
    ('P001', '1', 'IP', '2024-01-10 09:30:00', '0301', 'Z0001001', '12', 'W01', '内科一病区', '2', '二级护理',
     '社区获得性肺炎', '医保', '2024-01-20 10:00:00'),
    ('P001', '2', 'IP', '2024-06-01 08:15:00', '0301', 'Z0001001', '05', 'W01', '内科一病区', '1', '一级护理',
     '2型糖尿病', '医保', NULL),
    ('P002', '1', 'OP', '2024-06-03 10:20:00', '0301', '', '', '', '', '', '', '上呼吸道感染', '自费', NULL);

INSERT INTO refer_patients (user_id, patient_id, visit_id, visit_type) VALUES
    ('D001', 'P001', '1', 'IP');

-- Host types with their sub types: in-patient doctor records (DOC/IP), out-patient records
-- (DOC/OP), nursing records (NUR/IP); 手术记录 is recommended for 外科 only.
INSERT INTO doc_types (doc_type_id, doc_type_name, host_type_id, is_host_type, apply_evn, doc_right,
    is_repeated, need_combin, is_total_page, order_value, templet_data) VALUES
    ('IP_RYJL', '入院记录', '', TRUE, 'IP', 'DOC', FALSE, FALSE, FALSE, 10, NULL),
    ('IP_RYJL_01', '入院记录', 'IP_RYJL', FALSE, 'IP', 'DOC', FALSE, FALSE, TRUE, 11,
     convert_to(E'入院记录\n姓名：[姓名:]  性别：[性别:]  年龄：[年龄:]\n主诉：[主诉:]\n现病史：\n既往史：\n体格检查：\n初步诊断：\n', 'UTF8')),
    ('IP_RYJL_02', '24小时内入出院记录', 'IP_RYJL', FALSE, 'IP', 'DOC', FALSE, FALSE, TRUE, 12, NULL),
    ('IP_BCJL', '病程记录', '', TRUE, 'IP', 'DOC', TRUE, TRUE, FALSE, 20, NULL),
    ('IP_BCJL_01', '首次病程记录', 'IP_BCJL', FALSE, 'IP', 'DOC', FALSE, TRUE, TRUE, 21,
     convert_to(E'首次病程记录\n病例特点：\n拟诊讨论：\n诊疗计划：\n', 'UTF8')),
    ('IP_BCJL_02', '日常病程记录', 'IP_BCJL', FALSE, 'IP', 'DOC', TRUE, TRUE, FALSE, 22,
     convert_to(E'日常病程记录\n', 'UTF8')),
    ('IP_BCJL_03', '上级医师查房记录', 'IP_BCJL', FALSE, 'IP', 'DOC', TRUE, TRUE, FALSE, 23, NULL),
    ('IP_CYJL', '出院记录', '', TRUE, 'IP', 'DOC', FALSE, FALSE, FALSE, 30, NULL),
    ('IP_CYJL_01', '出院记录', 'IP_CYJL', FALSE, 'IP', 'DOC', FALSE, FALSE, TRUE, 31,
     convert_to(E'出院记录\n入院情况：\n诊疗经过：\n出院情况：\n出院医嘱：\n', 'UTF8')),
    ('IP_SSJL', '手术记录', '', TRUE, 'IP', 'DOC', TRUE, FALSE, FALSE, 40, NULL),
    ('IP_SSJL_01', '手术记录', 'IP_SSJL', FALSE, 'IP', 'DOC', TRUE, FALSE, TRUE, 41, NULL),
    ('OP_MZBL', '门诊病历', '', TRUE, 'OP', 'DOC', TRUE, FALSE, FALSE, 50, NULL),
    ('OP_MZBL_01', '门诊初诊病历', 'OP_MZBL', FALSE, 'OP', 'DOC', FALSE, FALSE, FALSE, 51,
     convert_to(E'门诊病历\n姓名：[姓名:]  性别：[性别:]  年龄：[年龄:]\n主诉：[主诉:]\n现病史：\n查体：\n诊断：\n处理：\n', 'UTF8')),
    ('OP_MZBL_02', '门诊复诊病历', 'OP_MZBL', FALSE, 'OP', 'DOC', TRUE, FALSE, FALSE, 52, NULL),
    ('IP_HLJL', '护理记录', '', TRUE, 'IP', 'NUR', TRUE, TRUE, FALSE, 60, NULL),
    ('IP_HLJL_01', '一般护理记录', 'IP_HLJL', FALSE, 'IP', 'NUR', TRUE, TRUE, FALSE, 61, NULL);

-- 出院记录 is signed when saved (sign_flag other than NS or '').
UPDATE doc_types SET sign_flag = 'CA' WHERE doc_type_id = 'IP_CYJL_01';

INSERT INTO dept_doc_types (dept_code, doc_type_id) VALUES
    ('0302', 'IP_SSJL'),
    ('0302', 'IP_SSJL_01');

INSERT INTO user_doc_types (user_id, doc_type_id) VALUES
    ('D001', 'IP_BCJL_02');

-- Personal templates: D001's folder with a private template, D001's department template for
-- 入院记录 (the department default), D002's department template and D003's hospital template.
INSERT INTO templets (templet_id, templet_name, doc_type_id, parent_id, is_folder, share_level, creator_id,
    creator_name, dept_code, dept_name, create_time, modify_time, check_status, templet_data) VALUES
    ('D001_IP_BCJL_02_20240101080000', '我的病程模板', 'IP_BCJL_02', '', TRUE, 'P', 'D001', '张医生',
     '0301', '内科', '2024-01-01 08:00:00', '2024-01-01 08:00:00', 2, NULL),
    ('D001_IP_BCJL_02_20240101080100', '肺炎日常病程', 'IP_BCJL_02', 'D001_IP_BCJL_02_20240101080000', FALSE,
     'P', 'D001', '张医生', '0301', '内科', '2024-01-01 08:01:00', '2024-01-01 08:01:00', 2,
     convert_to(E'日常病程记录\n患者今日体温正常，咳嗽减轻，双肺湿啰音减少。继续抗感染治疗。\n', 'UTF8')),
    ('D001_IP_RYJL_01_20240101090000', '内科入院记录', 'IP_RYJL_01', '', FALSE, 'D', 'D001', '张医生',
     '0301', '内科', '2024-01-01 09:00:00', '2024-01-01 09:00:00', 2,
     convert_to(E'入院记录\n姓名：[姓名:]  性别：[性别:]  年龄：[年龄:]\n主诉：[主诉:]\n现病史：\n既往史：否认高血压、冠心病史。\n个人史：\n家族史：\n体格检查：T  P  R  BP\n辅助检查：\n初步诊断：\n', 'UTF8')),
    ('D002_IP_BCJL_01_20240102080000', '首次病程(糖尿病)', 'IP_BCJL_01', '', FALSE, 'D', 'D002', '李医生',
     '0301', '内科', '2024-01-02 08:00:00', '2024-01-02 08:00:00', 2,
     convert_to(E'首次病程记录\n病例特点：多饮、多尿、体重下降。\n拟诊讨论：2型糖尿病诊断明确。\n诊疗计划：控制饮食，监测血糖。\n', 'UTF8')),
    ('D003_IP_RYJL_01_20240103080000', '外科入院记录', 'IP_RYJL_01', '', FALSE, 'H', 'D003', '赵医生',
     '0302', '外科', '2024-01-03 08:00:00', '2024-01-03 08:00:00', 2,
     convert_to(E'入院记录(外科)\n姓名：[姓名:]  性别：[性别:]  年龄：[年龄:]\n主诉：[主诉:]\n现病史：\n专科检查：\n初步诊断：\n', 'UTF8'));

INSERT INTO dept_default_templets (dept_code, doc_type_id, templet_id) VALUES
    ('0301', 'IP_RYJL_01', 'D001_IP_RYJL_01_20240101090000');

-- Saved records of P001's current stay, one per editor: 入院记录 (Baodian), 首次病程记录 in two
-- versions (D001 wrote it, D002 revised it), 日常病程记录 (SyviLor editor), 上级医师查房记录
-- (EMRPadX editor); and a Word record of the earlier stay among the past records.
INSERT INTO med_docs (doc_id, doc_set_id, doc_version, doc_type_id, doc_title, creator_id, creator_name,
    doc_time, modifier_id, modifier_name, modify_time, patient_id, patient_name, visit_id, visit_time,
    visit_type, dept_code, dept_name, order_value, need_combin, file_type, record_time, doc_data) VALUES
    ('P001_IP_RYJL_01_20240601090000_1', 'P001_IP_RYJL_01_20240601090000', 1, 'IP_RYJL_01', '入院记录',
     'D001', '张医生', '2024-06-01 09:00:00', 'D001', '张医生', '2024-06-01 09:00:00', 'P001', '王小明',
     '2', '2024-06-01 08:15:00', 'IP', '0301', '内科', 0, FALSE, 'BAODIAN', '2024-06-01 09:00:00',
     convert_to(E'入院记录\n主诉：多饮、多尿3月，体重下降5公斤。\n现病史：患者3月前无明显诱因出现口渴多饮。\n初步诊断：2型糖尿病\n', 'UTF8')),
    ('P001_IP_BCJL_01_20240601100000_1', 'P001_IP_BCJL_01_20240601100000', 1, 'IP_BCJL_01', '首次病程记录',
     'D001', '张医生', '2024-06-01 10:00:00', 'D001', '张医生', '2024-06-01 10:00:00', 'P001', '王小明',
     '2', '2024-06-01 08:15:00', 'IP', '0301', '内科', 1, TRUE, 'BAODIAN', '2024-06-01 10:00:00',
     convert_to(E'首次病程记录\n病例特点：中年男性，多饮多尿。\n诊疗计划：完善检查。\n', 'UTF8')),
    ('P001_IP_BCJL_01_20240601100000_2', 'P001_IP_BCJL_01_20240601100000', 2, 'IP_BCJL_01', '首次病程记录',
     'D001', '张医生', '2024-06-01 10:00:00', 'D002', '李医生', '2024-06-01 15:30:00', 'P001', '王小明',
     '2', '2024-06-01 08:15:00', 'IP', '0301', '内科', 1, TRUE, 'BAODIAN', '2024-06-01 10:00:00',
     convert_to(E'首次病程记录\n病例特点：中年男性，多饮多尿，空腹血糖11.2mmol/L。\n诊疗计划：完善检查，胰岛素治疗。\n', 'UTF8')),
    ('P001_IP_BCJL_02_20240602090000_1', 'P001_IP_BCJL_02_20240602090000', 1, 'IP_BCJL_02', '日常病程记录',
     'D001', '张医生', '2024-06-02 09:00:00', 'D001', '张医生', '2024-06-02 09:00:00', 'P001', '王小明',
     '2', '2024-06-01 08:15:00', 'IP', '0301', '内科', 2, TRUE, 'SYVILOR', '2024-06-02 09:00:00',
     convert_to(E'日常病程记录\n患者血糖较前下降，无不适。\n', 'UTF8')),
    ('P001_IP_BCJL_03_20240603090000_1', 'P001_IP_BCJL_03_20240603090000', 1, 'IP_BCJL_03', '上级医师查房记录',
     'D002', '李医生', '2024-06-03 09:00:00', 'D002', '李医生', '2024-06-03 09:00:00', 'P001', '王小明',
     '2', '2024-06-01 08:15:00', 'IP', '0301', '内科', 3, TRUE, 'EMRPADX', '2024-06-03 09:00:00',
     convert_to(E'上级医师查房记录\n李医生查房：同意目前诊断及治疗方案。\n', 'UTF8'));

INSERT INTO past_docs (doc_id, doc_set_id, doc_version, doc_type_id, doc_title, creator_id, creator_name,
    doc_time, modifier_id, modifier_name, modify_time, patient_id, patient_name, visit_id, visit_time,
    visit_type, dept_code, dept_name, file_type, file_name, file_path, record_time, doc_data) VALUES
    ('P001_PAST_20240120100000_1', 'P001_PAST_20240120100000', 1, 'IP_CYJL_01', '出院小结(旧系统)',
     'D001', '张医生', '2024-01-20 10:00:00', 'D001', '张医生', '2024-01-20 10:00:00', 'P001', '王小明',
     '1', '2024-01-10 09:30:00', 'IP', '0301', '内科', 'WINWORD', '出院小结', 'DB', '2024-01-20 10:00:00',
     convert_to(E'{\\rtf1\\ansi\\deff0{\\fonttbl{\\f0 SimSun;}}\\f0\\fs21 \\u20986?\\u38498?\\u23567?\\u32467?\\par Community acquired pneumonia, cured.\\par}', 'UTF8'));
